/*
 * Sends a confirm event carrying dlgId to the active controller's hub, shrinking a frame texture
 * with its own on press.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class DlgConfirmButton : GUIButton {
	public int dlgId;
	public GUITexture frameImage;
	public GUIText prompt;

	protected override void _additionalInit()
	{
		AdjustUI.adjust( frameImage );
		AdjustUI.adjust( prompt );
		frameInset = frameImage.pixelInset;
	}

	protected override void _clickHandler()
	{
		// The title hub is checked first, so in a scene where both exist the game hub is never
		// told.
		if ( TitleControl.Events != null )
		{
			TitleControl.Events.trigger( EventName.ConfirmDialogOK, this, dlgId );
		} else if( MainLogic.Events != null ) {
			MainLogic.Events.trigger( EventName.ConfirmDialogOK, this, dlgId );
		}
	}

	protected Rect frameInset;
	protected override void _mouseDownEffect()
	{
		base._mouseDownEffect();
		Rect tempRect = frameInset;
		// With height 40 and factor 0.9, y rises by 2 and height becomes 36, keeping the centre
		// fixed.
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
