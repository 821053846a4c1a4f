/*
 * Resumes the paused game on click, shrinking a frame texture with its own while pressed.
 */
using UnityEngine;
using Dratetix;

public class ResumeButton : GUIButton
{
	public GUITexture frameImage;
	public GUITexture iconImage;
	public GUIText prompt;

	/// <summary>
	/// Must run before the first press, so frameInset holds the uniformly adjusted frame rect.
	/// </summary>
	public void initialize()
	{
		AdjustUI.uniformAdjust( frameImage );
		AdjustUI.uniformAdjust( iconImage );
		AdjustUI.uniformAdjust( prompt );
		frameInset = frameImage.pixelInset;
	}

	protected override void _clickHandler()
	{
		// The resume goes through the game logic's command path.
		MainLogic.getInstance().execute( Command.ResumeGame );
	}

	protected Rect frameInset;
	protected override void _mouseDownEffect()
	{
		base._mouseDownEffect();
		Rect tempRect = frameInset;
		// For height 60 and factor 0.9, y rises by 3 and height becomes 54.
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
