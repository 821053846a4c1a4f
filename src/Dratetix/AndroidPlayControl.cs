/*
 * Connects the game-service interface to Google Play. initialize hooks the connection listeners
 * once and, if a player is already connected, loads achievements right away. When the
 * achievements_loaded result arrives, it is forwarded as AchievementsLoaded on success or as
 * PlayServiceInitialized false on failure. Score uploads, unlocks and increments are sent only
 * while the connection state is connected. Events go to TitleControl when its Events exist,
 * otherwise to MainLogic.
 */
using UnityEngine;
using UnionAssets.FLE;

namespace Dratetix
{
	public class AndroidPlayControl : SingletonBase<AndroidPlayControl>, IGameServiceControl
	{
		/// <summary>
		/// PlayerPrefs key holding 1 for auto-connect and 0 once the player has disconnected
		/// manually.
		/// </summary>
		private static string AUTO_CONNECT_KEY = "autoConnectPlayService";
		
		private bool initialized = false;
		private bool reachedPlayService = false;
		private bool autoConnect = true;
		
		public void initialize(string service_id)
		{
			if (!initialized)
			{
				SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", onPlayerConnected);
				SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_disconnected", onPlayerDisconnected);
				SA_Singleton<GooglePlayConnection>.instance.addEventListener("connection_result_received", onConnectionResult);
				
				initialized = true;
			}
			
			// A player who was already connected before the listeners were added will not raise
			// player_connected, so the connected handling runs here directly.
			if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
			{
				onPlayerConnected();
			}
		}
		
		public void addAchievement(string id)
		{
		}
		
		public void connect()
		{
			if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
			{
				SA_Singleton<GooglePlayConnection>.instance.connect();
			}
			else
			{
				// When already connected, no new connection is made, and PlayServiceInitialized is
				// reported as false.
				TitleControl.Events.trigger(EventName.PlayServiceInitialized, this, false);
			}
		}
		
		public void disconnect()
		{
			if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
			{
				SA_Singleton<GooglePlayConnection>.instance.disconnect();
				PlayerPrefs.SetInt(AUTO_CONNECT_KEY, 0);
				autoConnect = false;
			}
		}
		
		public void showLeaderboard(string name)
		{
			// A null or empty name opens the list of all leaderboards instead of a single one.
			if (name == null || name.Length == 0)
			{
				SA_Singleton<GooglePlayManager>.instance.showLeaderBoardsUI();
			}
			else
			{
				SA_Singleton<GooglePlayManager>.instance.showLeaderBoard(name);
			}
		}
		
		public void showAchievement()
		{
			SA_Singleton<GooglePlayManager>.instance.showAchievementsUI();
		}
		
		public void loadAchievements()
		{
			// The listener is added on each call and removed in onAchievementsLoaded, so each load
			// gets one callback.
			SA_Singleton<GooglePlayManager>.instance.addEventListener("achievements_loaded", onAchievementsLoaded);
			SA_Singleton<GooglePlayManager>.instance.loadAchievements();
		}
		
		/// <summary>
		/// Unlocked gives 1, a locked standard achievement gives 0, and an incremental one gives
		/// its step ratio, for example 3 of 10 steps giving 0.3. An id not in the loaded set gives
		/// 0.
		/// </summary>
		public float getAchievementPercent(string id)
		{
			if (SA_Singleton<GooglePlayManager>.instance.achievements.ContainsKey(id))
			{
				GPAchievement ach = SA_Singleton<GooglePlayManager>.instance.achievements[id];
				if (ach.state == GPAchievementState.STATE_UNLOCKED)
				{
					return 1.0f;
				}
				else if (ach.type == GPAchievementType.TYPE_STANDARD)
				{
					return 0.0f;
				}
				return ach.currentSteps / (float)ach.totalSteps;
			}
			return 0.0f;
		}

		public void uploadScore(string name, int score)
		{
			if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
			{
				SA_Singleton<GooglePlayManager>.instance.submitScore(name, (long)score);
			}
		}
		
		public void unlock(string name)
		{
			if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
			{
				SA_Singleton<GooglePlayManager>.instance.reportAchievementById(name);
			}
		}
		
		public void increment(string name, int percent)
		{
			if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
			{
				// The percent argument is passed unchanged as the increment amount.
				SA_Singleton<GooglePlayManager>.instance.incrementAchievementById(name, percent);
			}
		}
		
		private void Start()
		{
			// Keeps this object alive across scene loads.
			DontDestroyOnLoad(transform.gameObject);
		}
		
		private void readConnectionConfig()
		{
			if (PlayerPrefs.HasKey(AUTO_CONNECT_KEY))
			{
				// A stored 1 enables auto-connect and any other stored value disables it.
				autoConnect = PlayerPrefs.GetInt(AUTO_CONNECT_KEY) == 1;
			}
			else
			{
				// first-time player
				autoConnect = true;
				PlayerPrefs.SetInt(AUTO_CONNECT_KEY, 1);
			}
		}
		
		private void onPlayerConnected()
		{
			loadAchievements();
		}

		private void onPlayerDisconnected()
		{
			if (TitleControl.Events != null)
			{
				TitleControl.Events.trigger(EventName.PlayServiceDisconnected, this, null);
			}
			else if (MainLogic.Events != null)
			{
				MainLogic.Events.trigger(EventName.PlayServiceDisconnected, this, null);
			}
		}
		
		private void onConnectionResult(CEvent e)
		{
			GooglePlayConnectionResult connectionResult = e.data as GooglePlayConnectionResult;
			// Reports PlayServiceInitialized as false through TitleControl whatever the connection
			// result contains.
			TitleControl.Events.trigger(EventName.PlayServiceInitialized, this, false);
		}
		
		private void onAchievementsLoaded(CEvent e)
		{
			reachedPlayService = true;
			GooglePlayResult res = e.data as GooglePlayResult;
			// The listener is removed before the result is handled, matching the add in
			// loadAchievements.
			SA_Singleton<GooglePlayManager>.instance.removeEventListener("achievements_loaded", onAchievementsLoaded);
			if (res.isSuccess)
			{
				if (TitleControl.Events != null)
				{
					TitleControl.Events.trigger(EventName.AchievementsLoaded, this, this);
				}
				else if (MainLogic.Events != null)
				{
					MainLogic.Events.trigger(EventName.AchievementsLoaded, this, this);
				}
			}
			else if (TitleControl.Events != null)
			{
				TitleControl.Events.trigger(EventName.PlayServiceInitialized, this, false);
			}
		}
	}
}
