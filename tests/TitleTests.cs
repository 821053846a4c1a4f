using System;
using System.IO;
using UnityEngine;
using Xunit;

public class TitleTests {
	[Fact]
	public void FirstRunGrantsSardinesAndShowsThePirateNotice() {
		Player player = Game.start(0);
		string screen = player.screen();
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
			screen = player.run("click noNetworkDlgOK", "wait 3");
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
		player.run("click startBtn", "wait 1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(Dratetix.GameState.Running, MainLogic.getInstance().state);
	}

	[Fact]
	public void BrowsingCatsShowsTheLockConditionWithItsCount() {
		Player player = Game.start(0);
		string screen = player.run("click onNextKitty", "wait 1");
		Assert.Contains("nameText: Vanilla", screen);
		Assert.DoesNotContain("conditionText", screen);
		screen = player.run("click onNextKitty", "wait 1");
		Assert.Contains("nameText: MrWhite", screen);
		Assert.Contains("conditionText: Cakes to pass: 100", screen);
		Assert.Contains("priceText: x 150", screen);
		Assert.Equal(2, PlayerPrefs.GetInt("selectedKitty"));
		screen = player.run("click onPrevKitty", "wait 1", "click onPrevKitty", "wait 1", "click onPrevKitty", "wait 1");
		Assert.Contains("nameText: Milton", screen);
	}

	[Fact]
	public void BuyingACatSpendsSardinesAndUnlocksIt() {
		Player player = Game.start(0, ("sardine", 120), ("version", 10404));
		player.run("click onNextKitty", "wait 1", "click onNextKitty", "wait 1", "click onNextKitty", "wait 1");
		string screen = player.run("click onPurchaseKitty");
		Assert.Contains("[dialog spendSardineConfirm]", screen);
		screen = player.run("click spendSardineConfirmOK", "wait 1");
		Assert.Equal(20, PlayerPrefs.GetInt("sardine"));
		Assert.Equal(1, PlayerPrefs.GetInt("Hola_enabled"));
		Assert.DoesNotContain("conditionText", screen);
	}

	[Fact]
	public void TooFewSardinesForACatOpensTheNoSardineDialog() {
		Player player = Game.start(0);
		player.run("click onNextKitty", "wait 1", "click onNextKitty", "wait 1", "click onNextKitty", "wait 1");
		string screen = player.run("click onPurchaseKitty");
		Assert.Contains("[dialog noSardineDlg]", screen);
		screen = player.run("click noSardineDlgOK");
		Assert.Contains("purchaseSardine", screen);
		Assert.Equal(25, PlayerPrefs.GetInt("sardine"));
		Assert.Equal(0, PlayerPrefs.GetInt("Hola_enabled"));
	}
}
