/*
 * Requests purchase of the accessory whose id is set on the component, shrinking a frame texture
 * with its own while pressed.
 */
using UnityEngine;
using Dratetix;

public class PurchaseAccessoryButton : GUIButton {
	public GUITexture frameImage;
	
	public int accessoryId;
	
	
	protected override void _additionalInit()
	{
		// Runs at Start, after Awake has recorded the button's own inset.
		AdjustUI.adjust( frameImage );
		frameInset = frameImage.pixelInset;
	}

	protected override void _clickHandler()
	{
		// accessoryId is passed with the command, so the command needs no other lookup of which
		// item is meant.
		TitleControl.getInstance().execute( Dratetix.Command.PurchaseAccessory, accessoryId );
	}

	protected Rect frameInset;
	protected override void _mouseDownEffect()
	{
		base._mouseDownEffect();
		Rect tempRect = frameInset;
		// The frame shrinks about its centre by resizeFactor.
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
