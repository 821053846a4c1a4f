namespace Dratetix {
	/// <summary>
	/// An in-app purchase back end: ad removal and sardine packs.
	/// </summary>
	public interface IPurchaseAdsRemoval {
		void initialize();
		void purchase();
		void purchaseCurrency(CurrencyTier tier, int amount);
		string getRemoveAdsPrice();
		string getCurrencyPrice(CurrencyTier tier);
		void restorePurchase();
	}
}
