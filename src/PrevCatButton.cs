using UnityEngine;

public class PrevCatButton : GUIButton {

	protected override void _clickHandler()
	{
		// Asks the title controller for the previous kitty when clicked.
		TitleControl.getInstance().execute( Dratetix.Command.PrevKitty );
	}
}
