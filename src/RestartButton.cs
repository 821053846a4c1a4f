/*
 * Restarts the game on click, shrinking a frame texture with its own while pressed.
 */
using UnityEngine;
using Dratetix;

public class RestartButton : GUIButton
{
	public GUITexture frameImage;
	public GUITexture iconImage;
	public GUIText prompt;

	/// <summary>
	/// A caller must run this before the first press; until then, frameInset holds an all-zero
	/// rect.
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
		// The restart goes through the game logic's command path.
		MainLogic.getInstance().execute( Command.RestartGame );
	}

	protected Rect frameInset;
	protected override void _mouseDownEffect()
	{
		base._mouseDownEffect();
		Rect tempRect = frameInset;
		// Half the lost width and height is added to x and y so the frame stays centred.
		tempRect.x += tempRect.width * (1.0f - resizeFactor) * 0.5f;
		tempRect.y += tempRect.height * (1.0f - resizeFactor) * 0.5f;
		tempRect.width *= resizeFactor;
		tempRect.height *= resizeFactor;
		frameImage.pixelInset = tempRect;
	}

	protected override void _mouseUpEffect()
	{
		base._mouseUpEffect ();
		// The icon and prompt keep their size throughout the press.
		frameImage.pixelInset = frameInset;
	}
}
