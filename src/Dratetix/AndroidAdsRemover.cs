/*
 * Connects the game to the Android in-app purchase manager for one remove-ads product and three
 * consumable sardine tiers. initialize registers all four product ids, hooks the purchase and
 * consume listeners and the billing-setup listener, then loads the store; onConnected reports
 * IAPInitialized with the setup outcome. Buying a sardine tier bumps a per-SKU PlayerPrefs counter
 * and asks the store to consume it, and the sardines are granted only when the consume callback
 * arrives. restorePurchase refreshes product details, reports whether ads were removed, and
 * consumes any sardine tiers still owned, which again grants them through the consume callback.
 */
using UnionAssets.FLE;
using UnityEngine;

namespace Dratetix
{
	public class AndroidAdsRemover : PersistentSingleton<AndroidAdsRemover>, IPurchaseAdsRemoval
	{
		private const string REMOVE_ADS_ID = "product_remove_ads";
		
		private const string SARDINE_TIER1_ID = "product_sardine_tier_1";
		private const string SARDINE_TIER2_ID = "product_sardine_tier_2";
		private const string SARDINE_TIER3_ID = "product_sardine_tier_3";
		
		/// <summary>
		/// True means no billing-setup listener is pending. initialize clears it when it adds the
		/// listener and onConnected sets it back after removing that listener, so repeated
		/// initialize calls before setup finishes do not stack listeners.
		/// </summary>
		private bool hasConnectResult = true;
		
		/// <summary>
		/// Sardine counts granted per tier when a consume succeeds, not when the purchase itself
		/// succeeds.
		/// </summary>
		private const int SARDINE_AMOUNT_TIER1 = 200;
		private const int SARDINE_AMOUNT_TIER2 = 600;
		private const int SARDINE_AMOUNT_TIER3 = 1500;
		
		/// <summary>
		/// Fixed price strings sent with the analytics purchase event; they are not read from the
		/// store inventory.
		/// </summary>
		private const string SARDINE_PRICE_TIER1 = "1.99";
		private const string SARDINE_PRICE_TIER2 = "4.99";
		private const string SARDINE_PRICE_TIER3 = "9.99";
		
		private bool initialized = false;
		/// <summary>
		/// Guards the purchase and consume listeners so they are added once, while addProduct and
		/// loadStore still run on every initialize call.
		/// </summary>
		private bool listenersAdded = false;
		
		public void initialize()
		{
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(REMOVE_ADS_ID);
			
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(SARDINE_TIER1_ID);
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(SARDINE_TIER2_ID);
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(SARDINE_TIER3_ID);
			
			if (!listenersAdded)
			{
				SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_purchased", onPurchased);
				SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_consumed", onConsumed);
				listenersAdded = true;
			}
			
			if (hasConnectResult)
			{
				SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_billing_setup_finished", onConnected);
				hasConnectResult = false;
			}
			// Runs after the listeners are attached so the setup-finished event can reach
			// onConnected.
			SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
		}
		
		public void purchase()
		{
			SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(REMOVE_ADS_ID);
		}

		/// <summary>
		/// The tier alone picks the SKU; a tier outside the three cases sends no purchase request.
		/// </summary>
		public void purchaseCurrency(CurrencyTier tier, int amount)
		{
			switch (tier)
			{
			case CurrencyTier.SardineTier1:
				SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(SARDINE_TIER1_ID);
				break;
			case CurrencyTier.SardineTier2:
				SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(SARDINE_TIER2_ID);
				break;
			case CurrencyTier.SardineTier3:
				SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(SARDINE_TIER3_ID);
				break;
			}
		}

		/// <summary>
		/// Returns the store's price string from the loaded inventory, or an empty string while
		/// details for the product are not yet available.
		/// </summary>
		public string getRemoveAdsPrice()
		{
			GoogleProductTemplate product = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(REMOVE_ADS_ID);
			if (product != null)
			{
				return product.price;
			}
            else
            {
                return string.Empty;
            }
		}

		/// <summary>
		/// An unrecognised tier, or a tier whose details have not loaded, falls through to the
		/// empty string.
		/// </summary>
		public string getCurrencyPrice(CurrencyTier tier)
		{
			GoogleProductTemplate product = null;
			switch (tier)
			{
			case CurrencyTier.SardineTier1:
				product = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(SARDINE_TIER1_ID);
				if (product != null)
				{
					return product.price;
				}
				break;
			case CurrencyTier.SardineTier2:
				product = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(SARDINE_TIER2_ID);
				if (product != null)
				{
					return product.price;
				}
				break;
			case CurrencyTier.SardineTier3:
				product = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(SARDINE_TIER3_ID);
				if (product != null)
				{
					return product.price;
				}
				break;
			}
			return string.Empty;
		}
		
		public void restorePurchase()
		{
			// A listener is added on every call and removed again in onRetrieveFinished, so each
			// request gets one result callback.
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_retrieve_produc_finished", onRetrieveFinished);
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
		}
		
		/// <summary>
		/// On success the purchase goes to onProcessingPurchased; on failure, response codes -1005
		/// and 1 are dropped silently and any other code shows a dialog with the billing message.
		/// </summary>
		private void onPurchased(CEvent e)
		{
			BillingResult educt = e.data as BillingResult;
			if (educt.isSuccess)
			{
				onProcessingPurchased(educt.purchase);
            }
            else
            {
                switch (educt.response)
                {
                case -1005:
                case 1:
                    break;
                default:
                    AndroidMessage.Create("Failed to purchase the product!", educt.message);
                    break;
                }
            }
		}

		/// <summary>
		/// A successful consume is where sardines are actually granted, through
		/// onProcessingConsumed; a failure only shows a dialog.
		/// </summary>
		private void onConsumed(CEvent e)
		{
			BillingResult educt = e.data as BillingResult;
			if (educt.isSuccess)
			{
				onProcessingConsumed(educt.purchase);
            }
            else
            {
                AndroidMessage.Create("Failed to consume the product!", educt.message);
            }
		}
		
		private void onConnected(CEvent e)
		{
			// Clearing the pending flag and removing this listener lets a later initialize attach
			// it again.
			hasConnectResult = true;
			BillingResult educt = e.data as BillingResult;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_billing_setup_finished", onConnected);

			// The flag is stored only when at least one sardine tier has no product details after
			// setup.
			if (needCurrencyInfoUpdate()) PlayerPrefs.SetInt("needCurrencyInfoUpdate", 1);

			TitleControl.Events.trigger(EventName.IAPInitialized, this, educt.isSuccess);
		}

		/// <summary>
		/// Purchase handling has two steps for sardines: the counter is raised and a consume is
		/// requested here, and the grant waits for onConsumed. Commands go to TitleControl when its
		/// Events exist, otherwise to MainLogic, and to neither if both are null.
		/// </summary>
		private void onProcessingPurchased(GooglePurchaseTemplate purchase)
		{
			if (purchase.SKU == REMOVE_ADS_ID)
			{
				if (TitleControl.Events != null)
				{
					TitleControl.getInstance().execute(Command.DisableAds, null);
				}
				else if (MainLogic.Events != null)
				{
					MainLogic.getInstance().execute(Command.DisableAds, null);
				}
			}
            else
            {
                switch (purchase.SKU)
                {
                case SARDINE_TIER1_ID:
                    // The same key is decremented in onProcessingConsumed, so a purchase followed
                    // by its consume returns the counter to its earlier value, for example 0 to 1
                    // and back to 0.
                    PlayerPrefs.SetInt(SARDINE_TIER1_ID, PlayerPrefs.GetInt(SARDINE_TIER1_ID) + 1);
                    PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Purchase", "SardinePurchase", "Tier1");
                    SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SARDINE_TIER1_ID);
                    break;
                case SARDINE_TIER2_ID:
                    PlayerPrefs.SetInt(SARDINE_TIER2_ID, PlayerPrefs.GetInt(SARDINE_TIER2_ID) + 1);
                    PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Purchase", "SardinePurchase", "Tier2");
                    SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SARDINE_TIER2_ID);
                    break;
                case SARDINE_TIER3_ID:
                    PlayerPrefs.SetInt(SARDINE_TIER3_ID, PlayerPrefs.GetInt(SARDINE_TIER3_ID) + 1);
                    PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Purchase", "SardinePurchase", "Tier3");
                    SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SARDINE_TIER3_ID);
                    break;
                }
            }
		}
		
		/// <summary>
		/// Grants the tier's amount through the active controller after decrementing its counter
		/// and sending both analytics events; for example, a consumed tier-2 SKU grants 600 and
		/// reports price 4.99.
		/// </summary>
		private void onProcessingConsumed(GooglePurchaseTemplate purchase)
		{
			if (purchase.SKU == SARDINE_TIER1_ID)
			{
				PlayerPrefs.SetInt(SARDINE_TIER1_ID, PlayerPrefs.GetInt(SARDINE_TIER1_ID) - 1);
				PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Purchase", "SardineConsume", "Tier1");
				PersistentSingleton<LibringController>.Instance.sendPurchaseEvent("PurchaseSardine", "IAP", SARDINE_TIER1_ID, SARDINE_PRICE_TIER1);
				if (TitleControl.Events != null)
				{
					TitleControl.getInstance().execute(Command.GrantSardine, SARDINE_AMOUNT_TIER1);
				}
				else if (MainLogic.Events != null)
				{
					MainLogic.getInstance().execute(Command.GrantSardine, SARDINE_AMOUNT_TIER1);
				}
			}
			else if (purchase.SKU == SARDINE_TIER2_ID)
			{
				PlayerPrefs.SetInt(SARDINE_TIER2_ID, PlayerPrefs.GetInt(SARDINE_TIER2_ID) - 1);
				PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Purchase", "SardineConsume", "Tier2");
				PersistentSingleton<LibringController>.Instance.sendPurchaseEvent("PurchaseSardine", "IAP", SARDINE_TIER2_ID, SARDINE_PRICE_TIER2);
				if (TitleControl.Events != null)
				{
					TitleControl.getInstance().execute(Command.GrantSardine, SARDINE_AMOUNT_TIER2);
				}
				else if (MainLogic.Events != null)
				{
					MainLogic.getInstance().execute(Command.GrantSardine, SARDINE_AMOUNT_TIER2);
				}
			}
			else if (purchase.SKU == SARDINE_TIER3_ID)
			{
				PlayerPrefs.SetInt(SARDINE_TIER3_ID, PlayerPrefs.GetInt(SARDINE_TIER3_ID) - 1);
				PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Purchase", "SardineConsume", "Tier3");
				PersistentSingleton<LibringController>.Instance.sendPurchaseEvent("PurchaseSardine", "IAP", SARDINE_TIER3_ID, SARDINE_PRICE_TIER3);
				if (TitleControl.Events != null)
				{
					TitleControl.getInstance().execute(Command.GrantSardine, SARDINE_AMOUNT_TIER3);
				}
				else if (MainLogic.Events != null)
				{
					MainLogic.getInstance().execute(Command.GrantSardine, SARDINE_AMOUNT_TIER3);
				}
			}
		}
		
		/// <summary>
		/// Removes itself first. On success it checks the ad state and then consumes owned sardine
		/// tiers; on failure it reports AdsRemovalChecked as false.
		/// </summary>
		private void onRetrieveFinished(CEvent e)
		{
			BillingResult educt = e.data as BillingResult;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_retrieve_produc_finished", onRetrieveFinished);
			if (educt.isSuccess)
			{
				checkPurchased();
				checkCurrencyPurchased();
				initialized = true;
			}
            else
            {
                TitleControl.Events.trigger(EventName.AdsRemovalChecked, this, false);
            }
		}
		
		/// <summary>
		/// Unlike the purchase path, this calls TitleControl directly with no MainLogic fallback.
		/// </summary>
		private void checkPurchased()
		{
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(REMOVE_ADS_ID))
			{
				TitleControl.getInstance().execute(Command.DisableAds, null);
				TitleControl.Events.trigger(EventName.AdsRemovalChecked, this, true);
			}
			else
			{
				TitleControl.Events.trigger(EventName.AdsRemovalChecked, this, false);
			}	
		}

		/// <summary>
		/// Each owned tier is consumed separately. Its sardines are then granted when onConsumed
		/// fires for that SKU.
		/// </summary>
		private void checkCurrencyPurchased()
		{
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(SARDINE_TIER1_ID))
			{
				SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SARDINE_TIER1_ID);
			}
			
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(SARDINE_TIER2_ID))
			{
				SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SARDINE_TIER2_ID);
			}
			
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(SARDINE_TIER3_ID))
			{
				SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SARDINE_TIER3_ID);
			}
		}

		/// <summary>
		/// Returns true if any of the three sardine tiers is missing product details in the current
		/// inventory.
		/// </summary>
		private bool needCurrencyInfoUpdate()
		{
			GoogleProductTemplate productTemplate1 = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(SARDINE_TIER1_ID);
			GoogleProductTemplate productTemplate2 = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(SARDINE_TIER2_ID);
			GoogleProductTemplate productTemplate3 = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(SARDINE_TIER3_ID);

			if (productTemplate1 == null || productTemplate2 == null || productTemplate3 == null)
			{
				return true;
			}
			
			return false;
		}
	}
}
