using UnityEngine;
using Dratetix;

/// <summary>
/// Asks the game logic to toggle recording when clicked.
/// </summary>
public class ShareButton : GUIButton {
	protected override void _clickHandler()
	{
		MainLogic.getInstance().execute( Command.ToggleRecording );
	}
}
