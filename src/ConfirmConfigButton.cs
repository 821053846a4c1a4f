/*
 * Asks the title controller to leave accessory configuration when clicked.
 */
using UnityEngine;
using Dratetix;

public class ConfirmConfigButton : GUIButton {

	protected override void _clickHandler()
	{
		TitleControl.getInstance().execute( Command.TransitFromAccessoryConfig );
	}
}
