namespace Dratetix {
	/// <summary>
	/// A game service back end: sign-in, leaderboards and achievements.
	/// </summary>
	public interface IGameServiceControl {
		void initialize(string service_id);
		void addAchievement(string id);
		void connect();
		void disconnect();
		void showLeaderboard(string name);
		void showAchievement();
		void loadAchievements();
		float getAchievementPercent(string id);
		void uploadScore(string name, int score);
		void unlock(string name);
		void increment(string name, int percent);
	}
}
