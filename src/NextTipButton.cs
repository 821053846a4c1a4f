/*
 * Logs a page-turn analytics event and raises the next-tip event on the title hub.
 */
using UnityEngine;
using Dratetix;

public class NextTipButton : GUIButton {

	protected override void _clickHandler()
	{
		PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "turnTipPage" );
		TitleControl.Events.trigger( EventName.NextTip, this, null );
	}
}
