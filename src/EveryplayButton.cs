/*
 * Logs an analytics event and opens the Everyplay view when clicked.
 */
using UnityEngine;
using Dratetix;

public class EveryplayButton : GUIButton {
	
	protected override void _clickHandler()
	{
		PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "everyPlay" );
		Everyplay.Show();
	}
}
