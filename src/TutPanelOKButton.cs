/*
 * An OK button on the tutorial panel. It tints its texture while pressed and, when clicked, sends
 * the same cmdToggleTutPnl command as the title's tutorial button.
 */
using UnityEngine;
using Dratetix;

public class TutPanelOKButton : GUIButton {

	public Color downColor;
	public Color upColor;

	protected override void _mouseDownEffect() {
		guiTexture.color = downColor;	
	}
	
	protected override void _mouseUpEffect() {
		guiTexture.color = upColor;	
	}
	
	protected override void _clickHandler() {
		TitleControl.getInstance().execute(Command.cmdToggleTutPnl, null);
	}
}
