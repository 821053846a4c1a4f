/*
 * Enumerates the 37 tracked achievement properties in alphabetical order, numbered 0 to 36 by
 * position; inserting a member renumbers every one after it, so only the names stay stable.
 */
namespace Dratetix {
	/// <summary>
	/// Achievement properties; the names are the achievement_desc names and the PlayerPrefs keys.
	/// </summary>
	public enum PropertyName {
		Achievements,
		BatcatUnlocked,
		BoxEntered,
		ChocoUnlocked,
		Combo,
		ContinueUsed,
		FruitEaten,
		GingerUnlocked,
		HolaUnlocked,
		JumpBoxEntered,
		KittyId,
		LuckyUnlocked,
		MiltonUnlocked,
		MrWhiteUnlocked,
		PanUnlocked,
		PartyHatPurchased,
		PuddinUnlocked,
		Score,
		SlideBoxEntered,
		SushiUnlocked,
		TopHatPurchased,
		TotalAppleEaten,
		TotalBananaEaten,
		TotalBoxEntered,
		TotalCakePassed,
		TotalCatUnlocked,
		TotalFruitEaten,
		TotalKiwiEaten,
		TotalOrangeEaten,
		TotalPapayaEaten,
		TotalPineappleEaten,
		TotalSlideBoxEntered,
		TotalWatermelonEaten,
		TotalWingedBoxEntered,
		VanillaUnlocked,
		WingedBoxEntered,
		WingedJumpBoxEntered
	}
}
