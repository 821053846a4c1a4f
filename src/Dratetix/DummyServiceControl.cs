/*
 * Implements the game-service interface with no service behind it: every method does nothing,
 * except that connect reports PlayServiceInitialized as false and getAchievementPercent returns 0.
 */
namespace Dratetix
{
	public class DummyServiceControl : SingletonBase<DummyServiceControl>, IGameServiceControl
	{
		public void initialize(string service_id) {}
		
		public void addAchievement (string id) {}
		
		public void connect()
		{
			TitleControl.Events.trigger(EventName.PlayServiceInitialized, this, false);
		}

		public void disconnect() {}

		public void showLeaderboard (string name) {}

		public void showAchievement () {}

		public void loadAchievements () {}

		public float getAchievementPercent (string id)
		{
			return 0.0f;
		}

		public void uploadScore (string name, int score) {}

		public void unlock (string name) {}

		public void increment (string name, int percent) {}
	}
}
