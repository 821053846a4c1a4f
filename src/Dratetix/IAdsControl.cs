/*
 * Puts several ad back ends behind one interface, so callers can load and show interstitials,
 * rewarded videos and a banner without knowing the provider. The Android version drives the AdMob
 * plugin and keeps its own loaded flag from plugin callbacks. It reloads after each shown ad and
 * retries failed loads a limited number of times. The Unity Ads version reads readiness from the
 * Unity Ads API and forwards show results as events on the main logic hub. The dummy version
 * accepts every call and never reports ads as loaded.
 */
using UnityEngine;
using UnionAssets.FLE;

namespace Dratetix {
	/// <summary>
	/// An ads back end: interstitials, rewarded videos and a banner.
	/// </summary>
	public interface IAdsControl {
		void initialize(string ad_id);
		void loadAds();
		void showAds();
		void showRewardAds();
		void showBanner();
		void hideBanner();
		bool AdsLoaded { get; }
	}

	public class AndroidAdsControl : SingletonBase<AndroidAdsControl>, IAdsControl {
		bool initialized;
		bool loaded;
		int attempts;
		int maxAttempts = 5;
		GoogleMobileAdBanner banner;
		string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";

		public void initialize(string ad_id) {
			// Later calls are ignored, so the listeners are added only once.
			if(!initialized) {
				SA_Singleton<AndroidAdMobController>.instance.Init(ad_id);
				SA_Singleton<AndroidAdMobController>.instance.SetBannersUnitID(bannerId);
				SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID(ad_id);
				
				SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_loaded", onAdLoaded);
				SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_opened", onAdOpened);
				SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_failed_loading", onLoadingFailed);				

				// The banner starts hidden and does not show itself on load; showBanner reveals
				// and refreshes it.
				banner = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
				if(banner != null) {
					banner.ShowOnLoad = false;
					banner.Hide();
				}
				initialized = true;
			}
		}

		public void loadAds() {
			SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();
		}

		public void showAds() {
			// Nothing is shown until the loaded callback has fired.
			if(loaded) {
				SA_Singleton<AndroidAdMobController>.instance.ShowInterstitialAd();
			}
		}

		public void showRewardAds() {
		}

		public void showBanner() {
			if(banner != null) {
				banner.Show();
				banner.Refresh();
			}
		}

		public void hideBanner() {
			if(banner != null) {
				banner.Hide();
			}
		}

		public bool AdsLoaded {
			get {
				return loaded;
			}
		}

		void Start() {
			// Keeps the ads object alive across scene loads.
			DontDestroyOnLoad(transform.gameObject);
		}

		void onAdLoaded() {
			loaded = true;
			attempts = 0;
		}

		void onLoadingFailed() {
			// With maxAttempts at 5, a failed first load is retried four times: attempts reaches 5
			// on the fifth failure and loading stops. A successful load resets the count.
			attempts++;
			if(attempts < maxAttempts) {
				loadAds();
			}
		}

		void onAdOpened() {
			// The flag clears when an ad opens and the next ad starts loading at once, so showAds
			// does nothing until that ad arrives.
			loaded = false;
			loadAds();
		}
	}

	public class DummyAdsControl : SingletonBase<DummyAdsControl>, IAdsControl {
		public void initialize(string ad_id) {
		}

		public void loadAds() {
		}

		public void showAds() {
		}

		public void showRewardAds() {
		}

		public void showBanner() {
		}

		public void hideBanner() {
		}

		public bool AdsLoaded {
			get { return false; }
		}
	}

	public class IOSAdsControl : SingletonBase<IOSAdsControl>, IAdsControl {
		bool initialized;
		bool loaded;
		int attempts;
		int maxAttempts = 5;

		public void initialize(string ad_id) {
		}

		public void loadAds() {
		}

		public void showAds() {
		}

		public void showRewardAds() {
		}

		public void showBanner() {
		}

		public void hideBanner() {
		}

		public bool AdsLoaded {
			get {
				return loaded;
			}
		}

		void Start() {
			DontDestroyOnLoad(transform.gameObject);
		}
	}

	public sealed class UnityAdsControl : SingletonBase<UnityAdsControl>, IAdsControl {
		public void initialize(string gameId) {
			// On platforms where Unity Ads is not supported, nothing is set up.
			if(UnityEngine.Advertisements.Advertisement.isSupported) {
				UnityEngine.Advertisements.Advertisement.allowPrecache = true;
				UnityEngine.Advertisements.Advertisement.Initialize(gameId, false);
			}
		}

		public void loadAds() {

		}

		public void showAds() {
			if(UnityEngine.Advertisements.Advertisement.isReady()) {
				// The game pauses during the ad, and the ShowResult goes out as UnityAdsResult.
				// The rewarded zone below uses UnityRewardAdsResult, so listeners can tell the two
				// apart.
				UnityEngine.Advertisements.Advertisement.Show("defaultVideoAndPictureZone", new UnityEngine.Advertisements.ShowOptions {
					pause = true, resultCallback = (UnityEngine.Advertisements.ShowResult result) =>
					{
						MainLogic.Events.trigger(EventName.UnityAdsResult, this, result);
					}
				});

			}
		}

		public void showRewardAds() {
			if(UnityEngine.Advertisements.Advertisement.isReady()) {
				UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone", new UnityEngine.Advertisements.ShowOptions {
					pause = true, resultCallback = (UnityEngine.Advertisements.ShowResult result) =>
					{
						MainLogic.Events.trigger(EventName.UnityRewardAdsResult, this, result);
					}
				});

			}
		}

		public void showBanner() {
		}

		public void hideBanner() {
		}

		public bool AdsLoaded {
			get {
				// Readiness is asked of Unity Ads on every read instead of being kept in a field.
				return UnityEngine.Advertisements.Advertisement.isReady();
			}
		}

		void Start() {
			DontDestroyOnLoad(transform.gameObject);
		}
	}

	public class WP8AdsControl : SingletonBase<WP8AdsControl>, IAdsControl {
		bool initialized;
		bool loaded;
		int attempts;
		int maxAttempts = 5;

		public void initialize(string ad_id) {
		}

		public void loadAds() {
		}

		public void showAds() {
		}

		public void showRewardAds() {
		}

		public void showBanner() {
		}

		public void hideBanner() {
		}

		public bool AdsLoaded {
			get {
				return loaded;
			}
		}

		void Start() {
			DontDestroyOnLoad(transform.gameObject);
		}
	}
}
