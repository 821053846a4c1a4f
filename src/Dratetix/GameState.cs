namespace Dratetix {
	/// <summary>
	/// States of a game session.
	/// </summary>
	public enum GameState {
		Inactive,
		Running,
		Paused,
		PausedForTutorial,
		GameOver,
		Restarting,
		ResurrectCountDown
	}
}
