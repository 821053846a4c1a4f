/*
 * Pauses the game on click and then hides itself, reappearing when play resumes, resets or
 * resurrects.
 */
using UnityEngine;

public class PauseButton : ObjectButton {

	public Vector2 scrnPosRatio;

	protected override void _additionalInit()
	{
		// The three resume-like events show the button, and the three below hide it.
		MainLogic.Events.register( Dratetix.EventName.GameResumed, onGameResumed );
		MainLogic.Events.register( Dratetix.EventName.ResetEnd, onGameResumed );
		MainLogic.Events.register( Dratetix.EventName.GameResurrected, onGameResumed );
		MainLogic.Events.register( Dratetix.EventName.GamePausedForTutorial, hideButton );
		MainLogic.Events.register( Dratetix.EventName.ContinueDlgMoveInBegin, hideButton );
		MainLogic.Events.register( Dratetix.EventName.GameOver, hideButton );
		// Places the button at a fraction of the screen, 10 units in front of the main camera;
		// ratio (0.9, 0.9) on 1280×720 targets pixel (1152, 648).
		transform.position = Camera.main.ScreenToWorldPoint( new Vector3( Screen.width*scrnPosRatio.x, Screen.height*scrnPosRatio.y, 10.0f ) );
	}

	protected override void _clickHandler()
	{
		MainLogic.getInstance().execute( Dratetix.Command.PauseGame );
		// The button stays hidden until one of the resume-like events fires.
		gameObject.SetActive( false );
	}

	void hideButton( object sender, object args )
	{
		gameObject.SetActive( false );
	}

	void onGameResumed( object sender, object args )
	{
		gameObject.SetActive( true );
		// Restores the unpressed scale, in case the button was hidden while shrunk.
		_mouseUpEffect();
	}
}
