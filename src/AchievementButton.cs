/*
 * Title-screen button that logs an analytics event, then asks the title controller to show
 * achievements.
 */
using UnityEngine;
using Dratetix;

public class AchievementButton : GUIButton
{
	public bool forTitle = true;
	
	protected override void _clickHandler()
	{
		PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "achievement" );
		TitleControl.getInstance().execute( Command.ShowAchievement, null );
	}
}
