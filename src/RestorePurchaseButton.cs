using UnityEngine;
using Dratetix;

/// <summary>
/// Asks the title controller to restore earlier purchases when clicked.
/// </summary>
public class RestorePurchaseButton : GUIButton {

	protected override void _clickHandler()
	{
		TitleControl.getInstance().execute( Command.RestorePurchase );
	}
}
