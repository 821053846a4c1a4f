/*
 * Implements the purchase interface with no store behind it: initialize reports IAP as not
 * initialized, prices are empty, purchases do nothing, and restore turns ad removal on and reports
 * the check as true.
 */
namespace Dratetix
{
	public class DummyAdsRemover : PersistentSingleton<DummyAdsRemover>, IPurchaseAdsRemoval
	{
		public void initialize()
		{
			TitleControl.Events.trigger(EventName.IAPInitialized, this, false);
		}
		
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
		
		public void restorePurchase()
		{
			TitleControl.getInstance().execute(Command.TurnOnOffAdsRemoval, true);
			TitleControl.Events.trigger(EventName.AdsRemovalChecked, this, true);
		}
	}
}
