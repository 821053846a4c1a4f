/*
 * Implements the purchase interface with methods that do nothing and empty price strings, so
 * nothing can be bought through it.
 */
namespace Dratetix
{
	public class IOSAdsRemover : PersistentSingleton<IOSAdsRemover>, IPurchaseAdsRemoval
	{
		public void initialize() {}
		
		public void purchase() {}
		
		public void purchaseCurrency(CurrencyTier tier, int amount) {}
		
		public string getRemoveAdsPrice()
		{
			return string.Empty;
		}

		public string getCurrencyPrice(CurrencyTier tier)
		{
			return string.Empty;
		}
		
		public void restorePurchase() {}
	}
}
