/*
 * Clicking asks the title controller to run the ad-removal purchase.
 */
using UnityEngine;
using Dratetix;

public class AdsRemoveButton : GUIButton
{
	protected override void _clickHandler()
	{
		TitleControl.getInstance().execute( Command.PurchaseAdsRemoval, null );
	}
}
