using UnityEngine;
using Dratetix;

public class PlayVideoButton : GUIButton {

	protected override void _clickHandler()
	{
		// Asks the game logic to play a video when clicked.
		MainLogic.getInstance().execute( Command.PlayVideo );
	}
}
