/*
 * Hides the demo panel and reports the demo as completed, shrinking a separate frame texture along
 * with its own while pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class ConfirmDemoButton : GUIButton {
	public ControlDemo demoPanel;
	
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
		demoPanel.hide();
		
		// The title hub takes precedence over the game hub; if neither exists, no event is sent.
		if ( TitleControl.Events != null )
		{
			TitleControl.Events.trigger( EventName.DemoCompleted, this, null );
		} else if( MainLogic.Events != null ) {
			MainLogic.Events.trigger( EventName.DemoCompleted, this, null );
		}
	}

	protected Rect frameInset;
	protected override void _mouseDownEffect()
	{
		base._mouseDownEffect();
		Rect tempRect = frameInset;
		// Keeps the frame centred: width 100 with factor 0.9 moves x by 5 and leaves width 90.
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
