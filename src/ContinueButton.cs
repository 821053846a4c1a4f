/*
 * Spends one use of the continue countdown on click, shrinking a frame texture together with its
 * own while pressed.
 */
using UnityEngine;
using Dratetix;

public class ContinueButton : GUIButton {
	public ContinueCountDown timer;
	public GUITexture frameImage;
	
	protected override void _additionalInit()
	{
		AdjustUI.adjust( frameImage );
		frameInset = frameImage.pixelInset;
	}

	protected override void _clickHandler()
	{
		// Disabling first makes the base ignore later presses, so each enable allows at most one
		// use to be spent.
		disable();
		timer.spendUsage();
	}

	protected Rect frameInset;
	protected override void _mouseDownEffect()
	{
		base._mouseDownEffect();
		Rect tempRect = frameInset;
		// Offsetting by half the lost size keeps the frame centred on its recorded inset.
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
