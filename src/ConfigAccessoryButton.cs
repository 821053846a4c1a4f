/*
 * Opens accessory configuration from the title screen and logs an analytics event on click.
 */
using UnityEngine;
using Dratetix;

public class ConfigAccessoryButton : GUIButton {
	public GameObject highlightObj;

	protected override void _clickHandler()
	{
		// A missing key reads as 0, so only the first click hides the highlight and stores 1.
		if( PlayerPrefs.GetInt( "hideConfigAccessoryHighlight" ) == 0 )
		{
			PlayerPrefs.SetInt( "hideConfigAccessoryHighlight", 1 );
			highlightObj.SetActive( false );
		}

		PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "configAccessory" );
		TitleControl.getInstance().execute( Command.TransitToAccessoryConfig );
	}
}
