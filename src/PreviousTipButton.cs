using UnityEngine;
using Dratetix;

public class PreviousTipButton : GUIButton {

	protected override void _clickHandler()
	{
		// Logs the same page-turn analytics label as the next-tip button, then raises the
		// previous-tip event on the title hub.
		PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "turnTipPage" );
		TitleControl.Events.trigger( EventName.PreviousTip, this, null );
	}
}
