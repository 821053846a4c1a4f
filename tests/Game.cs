using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the player on a scene with empty prefs (or the ones given) in a folder of its own.
/// </summary>
static class Game {
	public static Player start(int level, params (string key, int value)[] prefs) {
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		Engine.reset();
		foreach((string key, int value) in prefs) {
			PlayerPrefs.SetInt(key, value);
		}
		Player player = new Player(level);
		player.wait(3.0f);
		return player;
	}
}

static class Play {
	/// <summary>Runs the lines in turn and returns the screen after the last.</summary>
	public static string run(this Player player, params string[] lines) {
		string screen = "";
		foreach(string line in lines) {
			screen = player.run(line);
			Xunit.Assert.DoesNotContain("error:", screen);
		}
		return screen;
	}
}
