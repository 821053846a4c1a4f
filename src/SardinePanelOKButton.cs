/*
 * Tints its own texture while pressed instead of shrinking it, and raises the sardine-panel toggle
 * event on the active hub.
 */
using UnityEngine;

public class SardinePanelOKButton : GUIButton {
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
		if ( TitleControl.Events != null ) {
			// Sends a null sender and arguments; the title hub is preferred, and the game hub is
			// used only without it.
			TitleControl.Events.trigger( Dratetix.EventName.onSardinePnlToggled, null, null );
		} else if (MainLogic.Events != null) {
			MainLogic.Events.trigger( Dratetix.EventName.onSardinePnlToggled, null, null );
		}
	}
}
