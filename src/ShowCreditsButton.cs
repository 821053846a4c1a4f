using UnityEngine;
using Dratetix;

/// <summary>
/// Logs an analytics event and activates the credits panel when clicked.
/// </summary>
public class ShowCreditsButton : GUIButton {
	public GameObject creditsPanel;

	protected override void _clickHandler()
	{
		PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "creditPane" );
		creditsPanel.SetActive( true );
	}
}
