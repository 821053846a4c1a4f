using System;
using System.IO;
using Dratetix;
using UnityEngine;
using Xunit;

public class SessionTests {
	static readonly (string, int) lessonsDone = ("TutorialFlags", 0);

	[Fact]
	public void ARoundScoresTheBoxAndMovesOnToTheNextCourse() {
		Player player = Round.land(lessonsDone);
		string screen = Round.intoBox(player);
		Assert.Contains("scoreText: 10", screen);
		Assert.Equal(GameState.Running, MainLogic.getInstance().state);
		Assert.True(GameObject.Find("Kitty").transform.position.magnitude > 10);
	}

	[Fact]
	public void EatingTheFruitScoresFifteenAndACombo() {
		Player player = Round.land(lessonsDone);
		Assert.Contains("FloatScore(Clone): +15", player.run("wait 1.5", "touch Box(Clone) Cake(Clone)", "enter Kitty Fruit(Clone)"));
		string screen = player.run("press", "wait 0.6", "release", "wait 0.2", "enter Kitty backTrigger", "wait 2.5");
		Assert.Contains("scoreText: 25", screen);
	}
}

public class SessionMenuTests {
	static readonly (string, int) lessonsDone = ("TutorialFlags", 0);

	[Fact]
	public void PauseShowsTheMenuAndResumeGoesOn() {
		Player player = Round.land(lessonsDone);
		string screen = player.run("click PauseButton", "wait 0.5");
		Assert.Equal(GameState.Paused, MainLogic.getInstance().state);
		Assert.Equal(0.0f, Time.timeScale);
		Assert.Contains("buttonMenuClicked", screen);
		Assert.DoesNotContain("buttonRestartClicked", screen);
		screen = player.run("click ResumeButton", "wait 0.5");
		Assert.Equal(GameState.Running, MainLogic.getInstance().state);
		Assert.Equal(1.0f, Time.timeScale);
		Assert.DoesNotContain("buttonMenuClicked", screen);
	}

	[Fact]
	public void WithNoContactTheKittyFallsAndRestartBeginsANewRound() {
		Player player = Game.start(1, 4.0f, lessonsDone);
		Assert.Contains("skipBtn", player.screen());
		player.run("click skipBtn", "wait 1");
		Assert.Equal(GameState.GameOver, MainLogic.getInstance().state);
		Assert.Contains("buttonRestartClicked", player.screen());
		player.run("click buttonRestartClicked", "wait 1");
		Assert.Equal(GameState.Running, MainLogic.getInstance().state);
		Assert.Equal(1, PlayerPrefs.GetInt("failCount"));
	}

	[Fact]
	public void MenuAndEscapeGoBackToTheTitle() {
		Player player = Round.land(lessonsDone);
		player.run("click PauseButton", "click buttonMenuClicked", "wait 1");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Contains("nothing to click", player.run("click startBtn"));
		player.run("wait 3", "click startBtn", "wait 1", "key escape", "wait 1");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void GameOverKeepsTheHighScore() {
		Player player = Round.land(lessonsDone);
		Round.intoBox(player);
		string screen = player.run("wait 4");
		Assert.Equal(GameState.GameOver, MainLogic.getInstance().state);
		Assert.Equal(10.0f, PlayerPrefs.GetFloat("Highscore"));
		Assert.Contains("10", screen);
	}
}
