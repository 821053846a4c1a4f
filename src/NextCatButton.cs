/*
 * Asks the title controller for the next kitty when clicked.
 */
using UnityEngine;
using Dratetix;

public class NextCatButton : GUIButton
{
	protected override void _clickHandler()
	{
		TitleControl.getInstance().execute( Command.NextKitty );
	}
}
