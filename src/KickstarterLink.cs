/*
 * Opens the url set on the component through Application.OpenURL when clicked.
 */
using UnityEngine;

public class KickstarterLink : GUIButton {
	public string url;

	protected override void _clickHandler()
	{
		Application.OpenURL( url );
	}
}
