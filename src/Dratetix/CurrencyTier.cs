namespace Dratetix {
	/// <summary>
	/// Sardine packs in the store; the value indexes price lists.
	/// </summary>
	public enum CurrencyTier : int {
		SardineTier1 = 0,
		SardineTier2 = 1,
		SardineTier3 = 2
	}
}
