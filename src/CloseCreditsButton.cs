/*
 * Closes the credits panel by deactivating the assigned object, tinting its own texture while
 * pressed instead of shrinking it.
 */
using UnityEngine;

public class CloseCreditsButton : GUIButton
{
	public GameObject creditsPanel;
	public Color downColor;
	public Color upColor;
	
	/// <summary>
	/// Replaces the base shrink effect without calling base, so only the colour changes.
	/// </summary>
	protected override void _mouseDownEffect()
	{
		guiTexture.color = downColor;
	}
	
	protected override void _mouseUpEffect()
	{
		guiTexture.color = upColor;
	}

	protected override void _clickHandler()
	{
		creditsPanel.SetActive (false);
	}
}
