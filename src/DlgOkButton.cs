/*
 * Closes its parent confirm dialog directly on click, without raising an event, and shrinks a
 * frame texture while pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class DlgOkButton : GUIButton {
	public int dlgId;
	public GUITexture frameImage;
	public GUIText prompt;
	
	public ConfirmDialog parentDlg;

	protected override void _additionalInit()
	{
		// Adjusted during Start, after the base Awake has already recorded the button's own inset.
		AdjustUI.adjust( frameImage );
		AdjustUI.adjust( prompt );
		frameInset = frameImage.pixelInset;
	}

	protected override void _clickHandler()
	{
		// Hides the dialog itself instead of notifying a controller, unlike the confirm and cancel
		// buttons.
		parentDlg.hide();
	}

	protected Rect frameInset;
	protected override void _mouseDownEffect()
	{
		base._mouseDownEffect();
		Rect tempRect = frameInset;
		// The frame shrinks about its centre by the same factor as the button image.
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
