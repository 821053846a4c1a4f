/*
 * Logs an analytics event and shows the leaderboard through either the title controller or the
 * game controller.
 */
using UnityEngine;
using Dratetix;

public class LeaderboardButton : GUIButton {
	public bool forTitle = true;
	
	protected override void _clickHandler()
	{
		// forTitle selects both the analytics label and which controller receives the command.
		if( forTitle )
		{
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "leaderboard" );
			TitleControl.getInstance().execute( Command.ShowLeaderboard );
		}
		else
		{
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "InGame", "leaderboard" );
			MainLogic.getInstance().execute( Command.ShowLeaderboard );
		}
	}
}
