/*
 * Checks the title scene that Game.start(0) opens. It covers the first-run grant and notice, the
 * network check, cat browsing and buying, hats, the sardine and ad-removal shop, settings, tips,
 * credits, quit and Play Games. Tests read the screen text returned by Player.play and the values
 * left in PlayerPrefs. Purchases go through AndroidInAppPurchaseManager, where markPaid decides
 * whether a product answers as paid. Sardine spending passes through spendSardineConfirm, or
 * through noSardineDlg when there are too few.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class TitleTests {
	[Fact]
	public void FirstRunGrantsSardinesAndShowsThePirateNotice() {
		Player player = Game.start(0);
		string screen = player.screen();
		// A fresh start grants 25 sardines, shows Choco first and sets pirateCopy to 1.
		Assert.Contains("count: 25", screen);
		Assert.Contains("nameText: Choco", screen);
		Assert.Contains("pirate: This copy of the game is not genuine.", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("pirateCopy"));
		Assert.DoesNotContain("reloadSceneBtn", screen);
	}

	[Fact]
	public void OfflineShowsTheNoNetworkDialogAndItsOKReloads() {
		Scenes.pingAddress = "";
		try {
			Player player = Game.start(0);
			string screen = player.screen();
			Assert.Contains("[dialog noNetworkDlg]", screen);
			Assert.Contains("reloadSceneBtn", screen);
			Assert.Equal(0, PlayerPrefs.GetInt("hasConnection"));
			Scenes.pingAddress = "127.0.0.1";
			// Once the address is back, OK reloads the scene and the check passes, setting
			// hasConnection to 1.
			screen = player.play("click noNetworkDlgOK", "wait 3");
			Assert.DoesNotContain("noNetworkDlg", screen);
			Assert.Equal(1, PlayerPrefs.GetInt("hasConnection"));
		}
		finally {
			Scenes.pingAddress = "127.0.0.1";
		}
	}

	[Fact]
	public void StartLoadsTheSessionAndARoundBegins() {
		Player player = Game.start(0);
		player.play("click startBtn", "wait 1");
		// startBtn loads level 1, where a round starts Running.
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(Dratetix.GameState.Running, MainLogic.getInstance().state);
	}

	[Fact]
	public void BrowsingCatsShowsTheLockConditionWithItsCount() {
		Player player = Game.start(0);
		// One step from Choco reaches Vanilla, which shows no lock condition.
		string screen = player.play("click onNextKitty", "wait 1");
		Assert.Contains("nameText: Vanilla", screen);
		Assert.DoesNotContain("conditionText", screen);
		screen = player.play("click onNextKitty", "wait 1");
		Assert.Contains("nameText: MrWhite", screen);
		Assert.Contains("conditionText: Cakes to pass: 100", screen);
		Assert.Contains("priceText: x 150", screen);
		// After two steps selectedKitty is 2, the index of MrWhite.
		Assert.Equal(2, PlayerPrefs.GetInt("selectedKitty"));
		// Three steps back from index 2 pass Choco and wrap around to Milton.
		screen = player.play("click onPrevKitty", "wait 1", "click onPrevKitty", "wait 1", "click onPrevKitty", "wait 1");
		Assert.Contains("nameText: Milton", screen);
	}

	[Fact]
	public void BuyingACatSpendsSardinesAndUnlocksIt() {
		// Three steps reach Hola. 120 seeded sardines less its price leave 20, so the price is
		// 100.
		Player player = Game.start(0, ("sardine", 120), ("version", 10404));
		player.play("click onNextKitty", "wait 1", "click onNextKitty", "wait 1", "click onNextKitty", "wait 1");
		string screen = player.play("click onPurchaseKitty");
		Assert.Contains("[dialog spendSardineConfirm]", screen);
		screen = player.play("click spendSardineConfirmOK", "wait 1");
		Assert.Equal(20, PlayerPrefs.GetInt("sardine"));
		Assert.Equal(1, PlayerPrefs.GetInt("Hola_enabled"));
		Assert.DoesNotContain("conditionText", screen);
	}

	[Fact]
	public void TooFewSardinesForACatOpensTheNoSardineDialog() {
		Player player = Game.start(0);
		player.play("click onNextKitty", "wait 1", "click onNextKitty", "wait 1", "click onNextKitty", "wait 1");
		string screen = player.play("click onPurchaseKitty");
		Assert.Contains("[dialog noSardineDlg]", screen);
		screen = player.play("click noSardineDlgOK");
		Assert.Contains("purchaseSardine", screen);
		// Cancelling through noSardineDlg spends nothing, leaving 25 sardines and Hola still
		// locked.
		Assert.Equal(25, PlayerPrefs.GetInt("sardine"));
		Assert.Equal(0, PlayerPrefs.GetInt("Hola_enabled"));
	}
}

public class HatTests {
	/// <summary>
	/// Opens the accessory screen and returns its text after 2 seconds.
	/// </summary>
	static string toHats(Player player) {
		return player.play("click onConfigAccessory", "wait 2");
	}

	[Fact]
	public void BrowsingHatsShowsNamesAndPricesAndCancelKeepsTheHat() {
		Player player = Game.start(0);
		int landings = 0;
		// Counts every KittyLanded event raised while the hat screen is open.
		TitleControl.Events.register(Dratetix.EventName.KittyLanded, (sender, args) => landings++);
		string screen = toHats(player);
		// The dropped kitty lands when it reaches the floor, not when it is let go.
		Assert.Equal(0, landings);
		player.play("touch accessoryKitty floor");
		Assert.Equal(1, landings);
		Assert.Contains("hatName: Bow", screen);
		Assert.Contains("onConfirmAccessory", screen);
		screen = player.play("click onNextKitty", "wait 1", "click onNextKitty", "wait 1");
		Assert.Contains("hatName: PartyHat", screen);
		// PartyHat, two steps on, costs 50 and shows no confirm button until it is bought.
		Assert.Contains("priceTag: 50", screen);
		Assert.DoesNotContain("onConfirmAccessory", screen);
		player.play("click onCancelAccessory", "wait 2");
		// Cancel leaves the worn hat, hatAccessory_0, at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("hatAccessory_0"));
	}

	[Fact]
	public void ABoughtHatIsConfirmedAndWornInTheSession() {
		Player player = Game.start(0, ("sardine", 60), ("version", 10404));
		toHats(player);
		player.play("click onNextKitty", "wait 1", "click onNextKitty", "wait 1");
		string screen = player.play("click onPurchaseAccessory");
		Assert.Contains("[dialog spendSardineConfirm]", screen);
		Assert.Contains("priceText: 50", screen);
		screen = player.play("click spendSardineConfirmOK", "wait 1");
		// 60 seeded sardines less the 50 price leave 10.
		Assert.Equal(10, PlayerPrefs.GetInt("sardine"));
		Assert.Equal(1, PlayerPrefs.GetInt("accessory_2_enabled"));
		Assert.Contains("onConfirmAccessory", screen);
		Assert.DoesNotContain("priceText", player.play("click onConfirmAccessory", "wait 2"));
		// Confirming writes index 2, the PartyHat, as the worn hat.
		Assert.Equal(2, PlayerPrefs.GetInt("hatAccessory_0"));
		player.play("click startBtn", "wait 2");
		// In the session the hat is parented to anchorHat.
		Assert.Equal("anchorHat", GameObject.Find("PartyHat(Clone)").transform.parent.name);
	}
}

public class ShopTests {
	[Fact]
	public void SardinePacksAnswerUnpaidAndGrantNothing() {
		Player player = Game.start(0);
		string screen = player.play("click toggleSardinePanel", "click selectSardine2");
		Assert.Contains("purchaseSardine", screen);
		// Without markPaid the purchase answers unpaid, so the count stays 25 and the tier pref
		// stays 0.
		player.play("click purchaseSardine", "wait 1");
		Assert.Equal(25, PlayerPrefs.GetInt("sardine"));
		Assert.Equal(0, PlayerPrefs.GetInt("product_sardine_tier_2"));
	}

	[Fact]
	public void APaidSardinePackIsConsumedAndGranted() {
		Player player = Game.start(0);
		AndroidInAppPurchaseManager.markPaid("product_sardine_tier_3");
		player.play("click toggleSardinePanel", "click selectSardine3", "click purchaseSardine", "wait 1");
		// 25 plus 1500 from tier 3 gives 1525. The tier pref is 0 again once the pack is consumed.
		Assert.Equal(1525, PlayerPrefs.GetInt("sardine"));
		Assert.Equal(0, PlayerPrefs.GetInt("product_sardine_tier_3"));
		// A cat bought as the count-up of a pack ends leaves the count at what is left.
		player = Game.start(0, ("version", 10404));
		player.play("click onNextKitty", "wait 1", "click onNextKitty", "wait 1");
		AndroidInAppPurchaseManager.markPaid("product_sardine_tier_3");
		// Closing the panel 0.37 seconds in cuts into the count-up. 1,350 is the pack's 1500 less
		// MrWhite's 150, the final count rather than a value from mid count-up.
		player.play("click toggleSardinePanel", "click selectSardine3", "click purchaseSardine", "wait 0.37", "click closeSardinePanel");
		Assert.Contains("count: 1,350", player.play("click onPurchaseKitty", "click spendSardineConfirmOK", "wait 1"));
	}

	[Fact]
	public void AdRemovalAnswersUnpaidAndRestoreFindsNothing() {
		Player player = Game.start(0);
		string screen = player.play("click onPurchaseAdsRemoval", "wait 1");
		// Unpaid removal leaves hasAds at 1, and restore finds nothing to show.
		Assert.Equal(1, PlayerPrefs.GetInt("hasAds"));
		screen = player.play("click restoreBtn", "wait 1");
		Assert.Contains("restoreBtn", screen);
		Assert.DoesNotContain("adsRemovedLabel", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("hasAds"));
	}

	[Fact]
	public void PaidAdRemovalTurnsAdsOffAndRestoreShowsIt() {
		Player player = Game.start(0);
		AndroidInAppPurchaseManager.markPaid("product_remove_ads");
		player.play("click onPurchaseAdsRemoval", "wait 1");
		Assert.Equal(0, PlayerPrefs.GetInt("hasAds"));
		string screen = player.play("click restoreBtn", "wait 1");
		Assert.Contains("adsRemovedLabel: Ads removed", screen);
	}
}

public class SettingsTests {
	[Fact]
	public void TogglesAreKeptInPrefs() {
		// TutorialFlags 7 sets the low three bits, and the tutorial toggle then clears bits 0x6.
		Player player = Game.start(0, ("TutorialFlags", 7));
		string screen = player.play("click toggleSettingPanel");
		Assert.Contains("ToggleMusicButton", screen);
		player.play("click ToggleMusicButton", "click ToggleSoundButton", "click ToggleRecordingButton", "click ToggleTutorialButton");
		Assert.Equal(0, PlayerPrefs.GetInt("UseMusic"));
		Assert.Equal(0, PlayerPrefs.GetInt("UseSfx"));
		Assert.Equal(0, PlayerPrefs.GetInt("turnOnRecording"));
		Assert.Equal(0, PlayerPrefs.GetInt("TutorialFlags") & 0x6);
		Assert.False(GameObject.Find("themeMusic").GetComponent<AudioSource>().isPlaying);
		// A new Player on scene 0 reloads the title, showing that the music setting persists.
		player = new Player(0);
		player.wait(3);
		Assert.Equal(0, PlayerPrefs.GetInt("UseMusic"));
		Assert.False(GameObject.Find("themeMusic").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void TipsCreditsLinkAndQuit() {
		Player player = Game.start(0);
		Assert.Contains("onNextTip", player.play("click toggleTipsPanel"));
		// Opening tips sets hideToggleTutorialHighlight to 1.
		Assert.Equal(1, PlayerPrefs.GetInt("hideToggleTutorialHighlight"));
		player.play("click onNextTip", "click onPrevTip", "click toggleTipsPanel");
		string screen = player.play("click toggleCreditPanel", "click onNextCredit");
		Assert.Contains("onPrevCredit", screen);
		string output = Play.printed(() => player.play("click onOpenURL"));
		Assert.Contains("[open url] https://", output);
		// show returns the current screen, which has no confirm button before onQuitGame.
		Assert.DoesNotContain("DlgConfirmButton", player.play("show"));
		Assert.Contains("DlgCancelButton", player.play("click onQuitGame"));
		Assert.DoesNotContain("[dialog quitConfirmDlg]", player.play("click DlgCancelButton"));
		// Cancel closes quitConfirmDlg without requesting a quit; confirm then sets
		// Application.quitRequested.
		Assert.False(Application.quitRequested);
		player.play("click onQuitGame", "click DlgConfirmButton");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void PlayServicesNeverSignIn() {
		Player player = Game.start(0);
		// Leaderboard and achievements both report not signed in. The button sets
		// autoConnectPlayService to 1, yet the connection stays disconnected.
		string output = Play.printed(() => player.play("click onShowLeaderboard", "click onShowAchievement", "click GooglePlayButton", "wait 1"));
		Assert.Contains("[play games] not signed in: no leaderboard", output);
		Assert.Contains("[play games] not signed in: no achievements", output);
		Assert.Equal(1, PlayerPrefs.GetInt("autoConnectPlayService"));
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.state);
	}
}
