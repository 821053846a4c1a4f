using UnityEngine;
using Dratetix;

/// <summary>
/// Toggles the settings panel through the title controller, tinting its texture while pressed
/// instead of shrinking it.
/// </summary>
public class SettingsPanelOKButton : GUIButton {
	public Color downColor;
	public Color upColor;
	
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
		TitleControl.getInstance().execute( Command.cmdToggleSettingsPnl );
	}
}
