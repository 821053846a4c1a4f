/*
 * Drives the session scene through scripted input and checks game state, on-screen text and saved
 * prefs. Each test builds a Player, most often through Round.land. Round.land takes key and value
 * pairs, some of whose keys the asserts later read back through PlayerPrefs. The Player is then
 * fed command strings such as click, touch, enter, leave, press, release, drag and wait, and the
 * tests read the screen text it returns. State comes from the MainLogic singleton, so each assert
 * reads whatever round the latest Player set up. Helpers such as fallen and runsOn chain shared
 * steps so several tests reuse one setup.
 */
using System;
using System.IO;
using Dratetix;
using UnityEngine;
using Xunit;

public class SessionTests {
	/// <summary>
	/// With TutorialFlags at 0, a landed round is Running; tests that seed only version instead see
	/// PausedForTutorial.
	/// </summary>
	static readonly (string, int) lessonsDone = ("TutorialFlags", 0);

	[Fact]
	public void ARoundScoresTheBoxAndMovesOnToTheNextCourse() {
		Player player = Round.land(lessonsDone);
		// Round.intoBox returns the screen after the kitty reaches the first box, which scores 10.
		// A kitty more than 10 units from the origin has left the starting course.
		string screen = Round.intoBox(player);
		Assert.Contains("scoreText: 10", screen);
		Assert.Equal(GameState.Running, MainLogic.getInstance().state);
		Assert.True(GameObject.Find("Kitty").transform.position.magnitude > 10);
		// After a longer run the kitty stops elsewhere in the box, and its move to the next course
		// still ends on that course.
		player = Round.land(lessonsDone);
		// Press, a hold of 0.8 seconds, release and then entering backTrigger is the slide
		// sequence the fruit test runs with a 0.6 second hold.
		player.play("wait 1.5", "touch Box(Clone) Cake(Clone)", "press", "wait 0.8", "release", "wait 0.2", "enter Kitty backTrigger");
		player.play("wait 2", "touch Kitty Cake(Clone)", "wait 0.5");
		// Standing is read after the kitty touches the next course's cake.
		Assert.Equal(NeoKitty.State.Standing, GameObject.Find("Kitty").GetComponent<NeoKitty>().state);
	}

	[Fact]
	public void EatingTheFruitScoresFifteenAndACombo() {
		Player player = Round.land(lessonsDone);
		// Entering the fruit shows a floating +15 at once, before any box is scored.
		Assert.Contains("FloatScore(Clone): +15", player.play("wait 1.5", "touch Box(Clone) Cake(Clone)", "enter Kitty Fruit(Clone)"));
		string screen = player.play("press", "wait 0.6", "release", "wait 0.2", "enter Kitty backTrigger", "wait 2.5");
		// 10 for the box plus 15 for the fruit gives 25.
		Assert.Contains("scoreText: 25", screen);
	}
}

public class SessionMenuTests {
	static readonly (string, int) lessonsDone = ("TutorialFlags", 0);

	[Fact]
	public void PauseShowsTheMenuAndResumeGoesOn() {
		Player player = Round.land(lessonsDone);
		// Pausing sets Time.timeScale to 0 and shows the menu button, while restart stays absent
		// until a game over.
		string screen = player.play("click PauseButton", "wait 0.5");
		Assert.Equal(GameState.Paused, MainLogic.getInstance().state);
		Assert.Equal(0.0f, Time.timeScale);
		Assert.Contains("buttonMenuClicked", screen);
		Assert.DoesNotContain("buttonRestartClicked", screen);
		// Resume restores a timeScale of 1 and hides the menu button again.
		screen = player.play("click ResumeButton", "wait 0.5");
		Assert.Equal(GameState.Running, MainLogic.getInstance().state);
		Assert.Equal(1.0f, Time.timeScale);
		Assert.DoesNotContain("buttonMenuClicked", screen);
	}

	[Fact]
	public void WithNoContactTheKittyFallsAndRestartBeginsANewRound() {
		// Scene 1 is started directly. With no contact the skip button is offered, and skipping
		// ends the round in GameOver.
		Player player = Game.start(1, 4.0f, lessonsDone);
		Assert.Contains("skipBtn", player.screen());
		player.play("click skipBtn", "wait 1");
		Assert.Equal(GameState.GameOver, MainLogic.getInstance().state);
		Assert.Contains("buttonRestartClicked", player.screen());
		player.play("click buttonRestartClicked", "wait 1");
		Assert.Equal(GameState.Running, MainLogic.getInstance().state);
		// The ended round is counted, so failCount reads 1 after one game over and a restart.
		Assert.Equal(1, PlayerPrefs.GetInt("failCount"));
	}

	[Fact]
	public void MenuAndEscapeGoBackToTheTitle() {
		Player player = Round.land(lessonsDone);
		player.play("click PauseButton", "click buttonMenuClicked", "wait 1");
		// Level 0 is the title scene, and the pause menu's menu button leads back to it.
		Assert.Equal(0, Application.loadedLevel);
		// After startBtn loads the session again, escape also returns to level 0.
		player.play("wait 3", "click startBtn", "wait 1", "key escape", "wait 1");
		Assert.Equal(0, Application.loadedLevel);
		// Also while the game waits on a lesson.
		player = Round.land(("version", 10404));
		Assert.Equal(GameState.PausedForTutorial, MainLogic.getInstance().state);
		player.play("key escape", "wait 1");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void GameOverKeepsTheHighScore() {
		Player player = Round.land(lessonsDone);
		Round.intoBox(player);
		string screen = player.play("leave Kitty Cake(Clone)", "wait 8");
		Assert.Equal(GameState.GameOver, MainLogic.getInstance().state);
		// A first game over with a score of 10 stores 10 as Highscore and shows newHighscore.
		Assert.Equal(10.0f, PlayerPrefs.GetFloat("Highscore"));
		Assert.Contains("HighscoreDisplay: 10", screen);
		Assert.NotNull(GameObject.Find("newHighscore"));
		// A higher best stays, shown apart from the round's score.
		player = Game.start(0, lessonsDone);
		// Writing 99 after Game.start but before Round.start makes the stored best higher than
		// this round's 10. The best is kept, shown apart from the score, and newHighscore stays
		// hidden.
		PlayerPrefs.SetFloat("Highscore", 99.0f);
		Round.intoBox(Round.start(player));
		screen = player.play("leave Kitty Cake(Clone)", "wait 8");
		Assert.Contains("scoreText: 10", screen);
		Assert.Contains("HighscoreDisplay: 99", screen);
		Assert.Null(GameObject.Find("newHighscore"));
		Assert.Equal(99.0f, PlayerPrefs.GetFloat("Highscore"));
	}
}

public class ContinueTests {
	static readonly (string, int) lessonsDone = ("TutorialFlags", 0);

	/// <summary>
	/// Seeds lessons done, a sardine count, version and any extra pairs, then makes the kitty leave
	/// its cake. Three seconds later the state is still Running, because the continue offer is up
	/// rather than a game over.
	/// </summary>
	static Player fallen(int sardines, params (string, int)[] more) {
		Player player = Round.land(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(new[] { lessonsDone, ("sardine", sardines), ("version", 10404) }, more)));
		player.play("leave Kitty Cake(Clone)", "wait 3");
		Assert.Equal(GameState.Running, MainLogic.getInstance().state);
		return player;
	}

	[Fact]
	public void SpendingASardineContinuesTheRound() {
		Player player = fallen(3, ("continueUsed", 2));
		player.play("click continueBtn");
		runsOn(player);
		// One sardine is spent, 3 to 2, and continueUsed rises from the seeded 2 to 3.
		Assert.Equal(2, PlayerPrefs.GetInt("sardine"));
		Assert.Equal(3, PlayerPrefs.GetInt("continueUsed"));
	}

	// The kitty lands again and keeps running past the end of the dialog's countdown.
	static void runsOn(Player player) {
		player.play("wait 2.6", "touch Kitty Cake(Clone)", "wait 3");
		Assert.Equal(GameState.Running, MainLogic.getInstance().state);
		// failCount at 0 shows the fall was not counted as a game over.
		Assert.Equal(0, PlayerPrefs.GetInt("failCount"));
		Assert.NotNull(GameObject.Find("Kitty"));
	}

	[Fact]
	public void WithNoSardinesAnAdPaysForTheContinue() {
		Player player = fallen(0);
		// With 0 sardines, continueBtn opens noSardineDlg instead of continuing.
		Assert.Contains("[dialog noSardineDlg]", player.play("click continueBtn"));
		player.play("click noSardineDlgWatchAd");
		runsOn(player);
		// The ad pays for the continue, so the sardine count stays 0.
		Assert.Equal(0, PlayerPrefs.GetInt("sardine"));
	}

	[Fact]
	public void SkippingEndsTheRoundAndARewardAdGrantsSardines() {
		Player player = fallen(0);
		string screen = player.play("click skipBtn", "wait 1");
		Assert.Equal(GameState.GameOver, MainLogic.getInstance().state);
		Assert.Contains("onShowUnityAds", screen);
		Assert.Contains("[dialog awardDlg]", player.play("click onShowUnityAds"));
		player.play("click awardDlgOK", "wait 0.5");
		// The reward is a count from 10 to 14, not a fixed amount.
		Assert.InRange(PlayerPrefs.GetInt("sardine"), 10, 14);
	}
}

public class AchievementTests {
	[Fact]
	public void AnUnlockedAchievementGivesItsCatAndTheChainedOneActivatesInALaterSession() {
		Player player = Round.land(("TutorialFlags", 0), ("version", 10404), ("TotalFruitEaten", 99));
		// Returning to the title and starting again puts the fruit eating into a later session.
		// After that fruit, Hola and its chained Ginger are enabled and MrWhite is not.
		player.play("click PauseButton", "click buttonMenuClicked", "wait 3.5");
		Round.start(player);
		player.play("wait 1.5", "touch Box(Clone) Cake(Clone)", "enter Kitty Fruit(Clone)", "wait 0.5");
		Assert.Equal(1, PlayerPrefs.GetInt("Hola_enabled"));
		Assert.Equal(1, PlayerPrefs.GetInt("Ginger_enabled"));
		Assert.Equal(0, PlayerPrefs.GetInt("MrWhite_enabled"));
	}
}

public class RecordingTests {
	[Fact]
	public void ARoundIsRecordedAndTheReplayPlays() {
		Player player = Round.land(("TutorialFlags", 0), ("version", 10404));
		Assert.True(Everyplay.IsRecording());
		player.play("leave Kitty Cake(Clone)", "wait 3", "click skipBtn", "wait 1");
		// Play.printed collects console output written during the action. Sharing stops the
		// recording and plays it back.
		string output = Play.printed(() => player.play("click buttonShareClicked"));
		Assert.False(Everyplay.IsRecording());
		Assert.Contains("[everyplay] playing the last recording", output);
	}
}

public class TutorialTests {
	[Fact]
	public void TheFirstRoundTeachesTheSlide() {
		// Only version is seeded, so the round stops on the Sliding lesson with no dialog open.
		Player player = Round.land(("version", 10404));
		Assert.Equal(GameState.PausedForTutorial, MainLogic.getInstance().state);
		Assert.Contains("title: Sliding", player.screen());
		Assert.DoesNotContain("[dialog", player.screen());
		// Confirming the demo hides both the lesson title and its button.
		string screen = player.play("click ConfirmDemoButton");
		Assert.DoesNotContain("title: Sliding", screen);
		Assert.DoesNotContain("ConfirmDemoButton", screen);
		player.play("wait 1.5", "touch Box(Clone) Cake(Clone)", "press", "wait 0.6");
		// Mid-press, the lesson still holds the game in PausedForTutorial.
		Assert.Equal(GameState.PausedForTutorial, MainLogic.getInstance().state);
		player.play("release", "wait 0.3", "enter Kitty backTrigger", "wait 2", "press", "release");
		// Finishing the slide clears bit 0x2 of TutorialFlags and sets bit 0x4.
		Assert.Equal(0, PlayerPrefs.GetInt("TutorialFlags") & 0x2);
		Assert.Equal(0x4, PlayerPrefs.GetInt("TutorialFlags") & 0x4);
	}
}

public class BoxTestScreens {
	[Fact]
	public void TheBoxTestButtonsShapeTheBoxAndPushTheCat() {
		// Scene 2 holds a TestControl and scene 3 a SuperBoxTest. Each exposes a SuperBox whose
		// triggers the buttons switch.
		Player player = Game.start(2, 0.5f);
		SuperBox box = ((TestControl)UnityEngine.Object.FindObjectOfType(typeof(TestControl))).superBox;
		Assert.True(box.topTrigger.gameObject.activeSelf);
		player.play("click Slide");
		Assert.False(box.topTrigger.gameObject.activeSelf);
		Assert.True(box.backTrigger.gameObject.activeSelf);
		player.play("click Dash");
		// Dash gives the cat an x velocity of 5, compared to one decimal place.
		Assert.Equal(5.0f, GameObject.Find("cat").GetComponent<Rigidbody>().velocity.x, 1);
		player = Game.start(3, 0.5f);
		box = ((SuperBoxTest)UnityEngine.Object.FindObjectOfType(typeof(SuperBoxTest))).superBox;
		player.play("click Jump");
		Assert.True(box.topTrigger.gameObject.activeSelf);
		Assert.False(box.backTrigger.gameObject.activeSelf);
	}
}

public class SessionFixTests {
	static readonly (string, int) lessonsDone = ("TutorialFlags", 0);

	[Fact]
	public void ASkippedContinueAdLeavesTheRewardAdGrantingSardines() {
		Player player = Round.land(lessonsDone, ("version", 10404));
		player.play("leave Kitty Cake(Clone)", "wait 3", "click continueBtn");
		// Advertisement.answer sets the result the next ad reports. Skipped leaves the continue
		// unpaid, so the round reaches GameOver within 6 seconds.
		UnityEngine.Advertisements.Advertisement.answer = UnityEngine.Advertisements.ShowResult.Skipped;
		player.play("click noSardineDlgWatchAd", "wait 6");
		Assert.Equal(GameState.GameOver, MainLogic.getInstance().state);
		// The answer is static, so it is set back to Finished. This lets the reward ad open
		// awardDlg while the state stays GameOver.
		UnityEngine.Advertisements.Advertisement.answer = UnityEngine.Advertisements.ShowResult.Finished;
		Assert.Contains("[dialog awardDlg]", player.play("click onShowUnityAds"));
		Assert.Equal(GameState.GameOver, MainLogic.getInstance().state);
	}

	[Fact]
	public void SlidingIntoOneBoxLeavesTheOthersAlone() {
		Player player = Round.land(lessonsDone, ("version", 10404));
		player.play("wait 1.5", "touch Box(Clone) Cake(Clone)", "press", "wait 0.6", "release", "wait 0.2", "enter Kitty backTrigger");
		// Engine.all() is filtered to active Box(Clone) objects. Two exist, and exactly one of
		// them is Sliding.
		SuperBox[] boxes = System.Array.ConvertAll(System.Array.FindAll(Engine.all().ToArray(), go => go.name == "Box(Clone)" && go.activeInHierarchy), go => go.GetComponent<SuperBox>());
		Assert.Equal(2, boxes.Length);
		Assert.Single(boxes, box => box.state == SuperBox.State.Sliding);
	}

	[Fact]
	public void RestartPutsTheCameraBackAfterTheGameOverPullBack() {
		Player player = Round.land(lessonsDone, ("version", 10404));
		player.play("wait 2");
		// The camera's framed position is taken once the first course is settled.
		Vector3 framed = Camera.main.transform.localPosition;
		player.play("leave Kitty Cake(Clone)", "wait 3", "click skipBtn", "wait 6");
		// The game over pull-back moves the camera more than 1 unit back along local z.
		Assert.True(Camera.main.transform.localPosition.z < framed.z - 1.0f);
		// The new round's first course is as long as the last one's, so it is framed the same.
		player.play("click buttonRestartClicked", "wait 3");
		Assert.InRange(Vector3.Distance(framed, Camera.main.transform.localPosition), 0.0f, 0.01f);
	}

	[Fact]
	public void PaidAdRemovalInTheSessionHidesItsButton() {
		Player player = Round.land(lessonsDone, ("version", 10404), ("failCount", 4));
		player.play("leave Kitty Cake(Clone)", "wait 3", "click skipBtn", "wait 1");
		// markPaid makes the next purchase of that product answer as paid.
		AndroidInAppPurchaseManager.markPaid("product_remove_ads");
		string screen = player.play("click onPurchaseAdsRemoval", "wait 0.5");
		Assert.Equal(0, PlayerPrefs.GetInt("hasAds"));
		Assert.DoesNotContain("onPurchaseAdsRemoval", screen);
		// A missing TitleControl shows the purchase kept the player in the session scene.
		Assert.Null(GameObject.Find("TitleControl"));
	}
}

public class PickupTests {
	[Fact]
	public void ASardineOnTheCourseIsPickedUp() {
		Player player = Game.start(1, 0.0f, ("TutorialFlags", 0));
		// Eight platforms are added to SardineDice before the round touches down. A single pickup
		// on the course then saves sardine as 1.
		for(int i = 0; i < 8; ++i) {
			SardineDice.addPlatform();
		}
		Round.touchDown(player).play("wait 1.5", "touch Box(Clone) Cake(Clone)", "enter Kitty Fruit(Clone)", "wait 0.5");
		Assert.Equal(1, PlayerPrefs.GetInt("sardine"));
	}

	[Fact]
	public void DraggingUpWhileRunningJumps() {
		Player player = Round.land(("TutorialFlags", 0), ("version", 10404));
		player.play("wait 1.5", "touch Box(Clone) Cake(Clone)", "press", "wait 0.4", "drag 0 60", "wait 0.2");
		// A drag of 60 upward during the run lifts the kitty above y 0.5.
		Assert.True(GameObject.Find("Kitty").transform.position.y > 0.5f);
		Transform pivot = Camera.main.transform.parent;
		// target is the camera pivot's resting position once the first course is framed.
		Vector3 target = pivot.position;
		// A jump while the camera still moves to the first course: it finishes the move after.
		player = Round.land(("TutorialFlags", 0), ("version", 10404));
		pivot = Camera.main.transform.parent;
		Assert.NotEqual(target, pivot.position);
		player.play("press", "wait 0.1", "drag 0 60", "wait 2");
		// The jump does not stop the camera's move: the pivot still ends within 0.01 of target.
		Assert.InRange(Vector3.Distance(target, pivot.position), 0.0f, 0.01f);
	}

	[Fact]
	public void DraggingOnTheTitleSpinsTheCats() {
		Player player = Game.start(0);
		Quaternion before = GameObject.Find("leftVisual").transform.rotation;
		player.play("drag 30 0");
		// A horizontal drag of 30 turns leftVisual by more than 1 degree.
		Assert.True(Quaternion.Angle(before, GameObject.Find("leftVisual").transform.rotation) > 1.0f);
	}
}

public class ChineseTests {
	[Fact]
	public void AChineseDeviceReadsTheChineseDataAndLabels() {
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
		// The UI culture is swapped to zh-CN and restored in finally, so later tests read the
		// default labels.
		System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
		try {
			Player player = Game.start(0);
			string screen = player.play("click onNextKitty", "wait 1", "click onNextKitty", "wait 1");
			Assert.Contains("nameText: MrWhite", screen);
			Assert.Contains("conditionText: 还需跳过蛋糕：100", screen);
			Assert.Contains("pirate: 这不是正版游戏。", screen);
			Assert.Contains("hatName: 蝴蝶结", player.play("click onConfigAccessory", "wait 2"));
			player.play("click onConfirmAccessory", "wait 2");
			Assert.Contains("download: 请从应用商店下载游戏。", Round.start(player).screen());
		}
		finally {
			System.Globalization.CultureInfo.CurrentUICulture = culture;
		}
	}
}
