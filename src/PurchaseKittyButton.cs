/*
 * Requests the kitty purchase through the title controller, shrinking a frame texture with its own
 * while pressed.
 */
using UnityEngine;
using Dratetix;

public class PurchaseKittyButton : GUIButton {
	public GUITexture frameImage;
	
	public int accessoryId;
	
	protected override void _additionalInit()
	{
		// frameInset is captured after adjustment, so release restores the adjusted frame.
		AdjustUI.adjust( frameImage );
		frameInset = frameImage.pixelInset;
	}
	
	protected override void _clickHandler()
	{
		// The command is sent only when the title hub exists; otherwise the click does nothing.
		if ( TitleControl.Events != null )
		{
            TitleControl.getInstance ().execute (Dratetix.Command.PurchaseKitty);
		} 
	}
	
	protected Rect frameInset;
	protected override void _mouseDownEffect()
	{
		base._mouseDownEffect();
		Rect tempRect = frameInset;
		// For width 120 and factor 0.9, x shifts by 6 and width becomes 108.
		tempRect.x += tempRect.width * (1.0f - resizeFactor) * 0.5f;
		tempRect.y += tempRect.height * (1.0f - resizeFactor) * 0.5f;
		tempRect.width *= resizeFactor;
		tempRect.height *= resizeFactor;
		frameImage.pixelInset = tempRect;
	}
	
	protected override void _mouseUpEffect()
	{
		base._mouseUpEffect ();
		frameImage.pixelInset = frameInset;
	}
}
