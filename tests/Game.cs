using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the player on a scene with empty prefs (or the ones given) in a folder of its own, as a
/// new run of the program: the game's static dice start over and the random numbers repeat.
/// </summary>
static class Game {
	public static Player start(int level, params (string key, int value)[] prefs) {
		return start(level, 3.0f, prefs);
	}

	public static Player start(int level, float seconds, params (string key, int value)[] prefs) {
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		Engine.reset();
		Dratetix.SardineDice.reset();
		UnityEngine.Random.seed = 7;
		foreach((string key, int value) in prefs) {
			PlayerPrefs.SetInt(key, value);
		}
		Player player = new Player(level);
		player.wait(seconds);
		return player;
	}
}

static class Play {
	/// <summary>What the game prints while the action runs.</summary>
	public static string printed(Action action) {
		StringWriter output = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(output);
		try {
			action();
		}
		finally {
			Console.SetOut(old);
		}
		return output.ToString();
	}

	/// <summary>Runs the lines in turn and returns the screen after the last.</summary>
	public static string play(this Player player, params string[] lines) {
		string screen = "";
		foreach(string line in lines) {
			screen = player.run(line);
			if(screen.StartsWith("error:") || screen.StartsWith("nothing to click") || screen.StartsWith("no object")) throw new System.Exception(line + ": " + screen);
		}
		return screen;
	}
}

static class Round {
	/// <summary>Starts a session from the title and lands the kitty on the first cake.</summary>
	public static Player land(params (string key, int value)[] prefs) {
		return start(Game.start(0, prefs));
	}

	/// <summary>Starts a session from the title screen and lands the kitty.</summary>
	public static Player start(Player player) {
		// The session's dialogs have started closed by the time it is first shown.
		Assert.DoesNotContain("[dialog", player.play("click startBtn", "wait 0.5"));
		return touchDown(player);
	}

	/// <summary>Waits for the kitty to drop and lands it.</summary>
	public static Player touchDown(Player player) {
		player.wait(0.3f);
		for(int i = 0; i < 300 && GameObject.Find("Kitty") == null; ++i) {
			player.wait(Player.frame);
		}
		player.play("touch Kitty Cake(Clone)");
		return player;
	}

	/// <summary>Lands the box, runs, slides into it and lands on the next course.</summary>
	public static string intoBox(Player player) {
		player.play("wait 1.5", "touch Box(Clone) Cake(Clone)", "press", "wait 0.6", "release", "wait 0.2", "enter Kitty backTrigger");
		return player.play("wait 2", "touch Kitty Cake(Clone)", "wait 0.5");
	}
}
