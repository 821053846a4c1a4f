// Stand-in for the Android Native plug-in: billing, Play Games sign-in, AdMob, analytics, share and
// native dialogs. Nothing leaves the machine. Billing answers unpaid (only a test's own call to
// markPaid makes a product paid); sign-in never connects; an interstitial loads at once; the
// rest keeps state and prints what a user would see. Not the plug-in's code.
using System;
using System.Collections.Generic;
using UnionAssets.FLE;
using UnityEngine;

public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour {
	static T single;

	public static T instance {
		get {
			if(single == null) {
				single = FindObjectOfType(typeof(T)) as T;
				if(single == null) {
					single = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				DontDestroyOnLoad(single.gameObject);
			}
			return single;
		}
	}
}

public class BillingResult {
	public bool isSuccess;
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;
}

public class GooglePurchaseTemplate {
	public string SKU;
}

public class GoogleProductTemplate {
	public string price;
}

public class AndroidInventory {
	internal HashSet<string> purchased = new HashSet<string>();

	// The store gives no product details here, so there are no store prices.
	public GoogleProductTemplate GetProductDetails(string SKU) {
		return null;
	}

	public bool IsProductPurchased(string SKU) {
		return purchased.Contains(SKU);
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager> {
	static HashSet<string> paid = new HashSet<string>();
	List<string> products = new List<string>();
	AndroidInventory stock = new AndroidInventory();

	/// <summary>For tests only: the store answers the next purchase of SKU as paid.</summary>
	public static void markPaid(string SKU) {
		paid.Add(SKU);
	}

	internal static void reset() {
		paid.Clear();
	}

	public AndroidInventory inventory {
		get { return stock; }
	}

	public void addProduct(string SKU) {
		products.Add(SKU);
	}

	public void loadStore() {
		// Setup is reported before loadStore returns, so a listener added after the call misses
		// it; the plug-in reports it later, from the device's billing service.
		dispatch("on_billing_setup_finished", new BillingResult { isSuccess = true, message = "Setup successful." });
	}

	public void purchase(string SKU) {
		BillingResult result = new BillingResult { purchase = new GooglePurchaseTemplate { SKU = SKU } };
		if(paid.Remove(SKU)) {
			stock.purchased.Add(SKU);
			result.isSuccess = true;
		}
		else {
			result.response = 6;
			result.message = "The payment for " + SKU + " was not made.";
		}
		dispatch("on_product_purchased", result);
	}

	public void consume(string SKU) {
		bool owned = stock.purchased.Remove(SKU);
		dispatch("on_product_consumed", new BillingResult { isSuccess = owned, response = owned ? 0 : 8, message = owned ? "" : SKU + " is not owned.", purchase = new GooglePurchaseTemplate { SKU = SKU } });
	}

	public void retrieveProducDetails() {
		dispatch("on_retrieve_produc_finished", new BillingResult { isSuccess = true });
	}
}

public class AndroidMessage {
	public static AndroidMessage Create(string title, string message) {
		Console.WriteLine("[dialog] " + title + " " + message);
		return new AndroidMessage();
	}
}

public enum GPConnectionState {
	STATE_UNCONFIGURED,
	STATE_CONNECTED,
	STATE_DISCONNECTED,
	STATE_CONNECTING
}

public class GooglePlayConnectionResult {
	public bool isSuccess;
}

public class GooglePlayResult {
	public bool isSuccess;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection> {
	public static GPConnectionState state {
		// Fixed at disconnected whatever connect or disconnect do, where the plug-in's state
		// follows sign-in.
		get { return GPConnectionState.STATE_DISCONNECTED; }
	}

	// There is no play service here: every attempt fails.
	public void connect() {
		dispatch("connection_result_received", new GooglePlayConnectionResult { isSuccess = false });
	}

	public void disconnect() {
		dispatch("player_disconnected", null);
	}
}

public enum GPAchievementState {
	STATE_UNLOCKED,
	STATE_REVEALED,
	STATE_HIDDEN
}

public enum GPAchievementType {
	TYPE_STANDARD,
	TYPE_INCREMENTAL
}

public class GPAchievement {
	public GPAchievementState state;
	public GPAchievementType type;
	public int currentSteps;
	public int totalSteps;
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager> {
	public Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

	public void showLeaderBoardsUI() {
		Console.WriteLine("[play games] not signed in: no leaderboards");
	}

	public void showLeaderBoard(string name) {
		Console.WriteLine("[play games] not signed in: no leaderboard " + name);
	}

	public void showAchievementsUI() {
		Console.WriteLine("[play games] not signed in: no achievements");
	}

	public void loadAchievements() {
		dispatch("achievements_loaded", new GooglePlayResult { isSuccess = false });
	}

	/// <summary>
	/// Like the two achievement reports below, this drops its call and records nothing; the plug-in
	/// sends these to Play Games.
	/// </summary>
	public void submitScore(string leaderboardId, long score) {
	}

	public void reportAchievementById(string id) {
	}

	public void incrementAchievementById(string id, int steps) {
	}
}

public enum GADBannerSize {
	BANNER,
	SMART_BANNER
}

public interface GoogleMobileAdBanner {
	bool ShowOnLoad { set; }
	void Show();
	void Hide();
	void Refresh();
}

class AdBanner : GoogleMobileAdBanner {
	public bool shown;
	public bool ShowOnLoad { set { shown = value; } }

	public void Show() {
		shown = true;
		Console.WriteLine("[ad] banner shown");
	}

	public void Hide() {
		shown = false;
	}

	public void Refresh() {
	}
}

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController> {
	bool loaded;

	/// <summary>
	/// The ad unit ids given here and to the two setters below are ignored.
	/// </summary>
	public void Init(string adUnitId) {
	}

	public void SetBannersUnitID(string id) {
	}

	public void SetInterstisialsUnitID(string id) {
	}

	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size) {
		return new AdBanner();
	}

	public void LoadInterstitialAd() {
		loaded = true;
		dispatch("on_interstitial_ad_loaded", null);
	}

	public void ShowInterstitialAd() {
		if(loaded) {
			loaded = false;
			Console.WriteLine("[ad] interstitial shown");
			dispatch("on_interstitial_ad_opened", null);
		}
	}
}

public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics> {
	public bool tracking;
	public List<string> hits = new List<string>();

	public void StartTracking() {
		tracking = true;
	}

	public void SetTrackerID(string id) {
	}

	public void SetDryRun(bool dryRun) {
	}

	public void SendEvent(string category, string action, string label, long value) {
		hits.Add(category + "/" + action + "/" + label);
	}

	public void SendView(string view) {
		hits.Add(view);
	}
}

public class AndroidSocialGate {
	public static void StartShareIntentWithSubject(string caption, string message, string subject, Texture2D texture, string packageNamePattern) {
		Console.WriteLine("[share] " + caption + ": " + message);
	}
}
