/*
 * Shows a paw and a rotating ring at the touch point, driven by MainLogic events. A run begin
 * places the paw and plays a press, a slide begin fades it out, a jump begin fades it while moving
 * it up, and game over hides it. While the game runs, Update makes the paw follow the pointer
 * every frame. While the game is paused for the tutorial, Update instead plays the looping slide
 * or jump demos in unscaled time. Three ParamAnimation objects, created in initialize, hold the
 * colour, move and scale tweens, and each handler resets them with new endpoints.
 */
using UnityEngine;
using Dratetix;

public class TouchPaw : MonoBehaviour {
	/// <summary>
	/// Active, FadeOut and FadeOutUp are used while the game runs; RunDemo, SlideDemo and JumpDemo
	/// are used while it is paused for the tutorial.
	/// </summary>
	protected enum State {
		Inactive, Active, FadeOut, FadeOutUp, RunDemo, SlideDemo, JumpDemo
	}
	public Transform pawTr;
	public Transform ringTr;
	public SpriteRenderer paw;
	public SpriteRenderer ring;
	public float rotateSpeed = 1.0f;
	public float fadeoutTime = 0.5f;
	/// <summary>
	/// Added to the paw position to get the end point of the jump movement.
	/// </summary>
	public Vector3 moveUpOffset;
	public float pushTime = 0.3f;
	public Vector3 baseScale;
	/// <summary>
	/// Scale the paw reaches while pressed; baseScale is its resting scale.
	/// </summary>
	public Vector3 pushedScale;

	protected State state;
	protected Vector3 mouse;
	/// <summary>
	/// White with zero alpha, so the fade changes only opacity and keeps the white tint.
	/// </summary>
	protected Color transparent;
	ParamAnimation<Color> fadeoutColorAnim;
	ParamAnimation<Vector3> fadeoutMoveAnim;
	ParamAnimation<Vector3> fadeoutScaleAnim;

    /// <summary>
    /// Resets both sprites to opaque white; showing enters RunDemo and hiding enters Inactive.
    /// </summary>
    public void toggle(bool show)
    {            	      
        gameObject.SetActive(show);
		paw.color = Color.white;
		ring.color = Color.white;
		if(show)
		{
			state = State.RunDemo;
		}
		else
		{
			state = State.Inactive;
		}
    }

    public void putPaw(Vector3 pos)
    {
		// pos is read as a fraction of the screen, so (0.5, 0.25) on a 1920x1080 screen gives
		// pixel (960, 270).
		mouse = new Vector3(pos.x * Screen.width,
                                  pos.y * Screen.height,
                                  0.0f);
		// ScreenToWorldPoint uses z as the distance from the camera, so the paw is placed 10 units
		// in front of the main camera.
		mouse.z = 10.0f;
		gameObject.transform.position = Camera.main.ScreenToWorldPoint(mouse);
		pawTr.localPosition = Vector3.zero;
		pawTr.localScale = baseScale;
    }

	public void putPaw(bool justThePaw)
	{
		mouse = Input.mousePosition;
		mouse.z = 10.0f;
		// When true, only the paw child moves and the ring stays where the press began; when
		// false, the whole object moves.
		if(justThePaw)
		{
			pawTr.position = Camera.main.ScreenToWorldPoint(mouse);
		}
		else
		{
			gameObject.transform.position = Camera.main.ScreenToWorldPoint(mouse);
		}
	}

	public void demoSlide()
	{
		readySlideDemo();
		state = State.SlideDemo;
	}
	public void demoJump()
	{
		readyJumpDemo();
		state = State.JumpDemo;
	}

	void Start()
	{
		initialize();
		// Deactivates the object after setup, so nothing shows until an event or toggle turns it
		// on.
		gameObject.SetActive(false);
	}
	
	void Update () 
	{
		if(MainLogic.getInstance().GameRunning)
		{
			// Every running frame moves the paw to the pointer, whatever the state is.
			putPaw(true);
			switch(state)
			{
				case State.Active:
					pawTr.localScale = fadeoutScaleAnim.progress(Time.deltaTime);
					// The scale tween grows the paw toward pushedScale over pushTime, while the
					// ring spins at rotateSpeed degrees per second.
					ringTr.Rotate(0.0f, 0.0f, rotateSpeed*Time.deltaTime);
					break;
				case State.FadeOut:
					pawTr.localScale = fadeoutScaleAnim.progress(Time.deltaTime);
					fadeoutColorAnim.progress(Time.deltaTime);
					paw.color = fadeoutColorAnim.CurrentValue;
					ring.color = fadeoutColorAnim.CurrentValue;
					// Once the colour fade completes, the object is switched off and the state
					// drops back to Inactive.
					if(fadeoutColorAnim.Completed)
					{
						gameObject.SetActive(false);
						state = State.Inactive;
					}
					break;
				case State.FadeOutUp:
					pawTr.localScale = fadeoutScaleAnim.progress(Time.deltaTime);
					fadeoutColorAnim.progress(Time.deltaTime);
					paw.color = fadeoutColorAnim.CurrentValue;
					ring.color = fadeoutColorAnim.CurrentValue;
					pawTr.position = fadeoutMoveAnim.progress(Time.deltaTime);
					if(fadeoutColorAnim.Completed)
					{
						gameObject.SetActive(false);
						state = State.Inactive;
					}
					break;
			}
		}
		else if(MainLogic.getInstance().GamePausedForTutorial)
		{
			// Uses unscaledDeltaTime so the demos still advance if Time.timeScale is 0. The
			// pointer is not followed in this branch, so the demo stays where it was placed.
			switch(state)
			{
				case State.RunDemo:
					ringTr.Rotate(0.0f, 0.0f, rotateSpeed*Time.unscaledDeltaTime);
					break;
				case State.SlideDemo:
					pawTr.localScale = fadeoutScaleAnim.progress(Time.unscaledDeltaTime);
					fadeoutColorAnim.progress(Time.unscaledDeltaTime);
					paw.color = fadeoutColorAnim.CurrentValue;
					ring.color = fadeoutColorAnim.CurrentValue;
					break;
				case State.JumpDemo:
					pawTr.localScale = fadeoutScaleAnim.progress(Time.unscaledDeltaTime);
					fadeoutColorAnim.progress(Time.unscaledDeltaTime);
					paw.color = fadeoutColorAnim.CurrentValue;
					ring.color = fadeoutColorAnim.CurrentValue;
					pawTr.position = fadeoutMoveAnim.progress(Time.unscaledDeltaTime);
					break;
			}
		}
	}

	private void initialize()
	{
		registerEvents();
		transparent = new Color(1.0f,1.0f,1.0f,0.0f);
		// The colour fades from opaque to transparent white over fadeoutTime.
		fadeoutColorAnim = new ParamAnimation<Color>(Color.white, transparent, 
                                                     fadeoutTime, new LinearColorAnimator());
		// Both ends start equal; readyJumpDemo and onJumped give it real endpoints.
		fadeoutMoveAnim = new ParamAnimation<Vector3>(moveUpOffset, moveUpOffset, fadeoutTime,
                                                     new LinearVector3Animator());
		// The press scale goes from base to pushed over pushTime.
		fadeoutScaleAnim = new ParamAnimation<Vector3>(baseScale, pushedScale, pushTime, 
                                                     new LinearVector3Animator());
		state = State.Inactive;
	}

	private void registerEvents()
	{
		MainLogic.Events.register(EventName.KittyRunBegin, onPressed);
	    MainLogic.Events.register(EventName.KittySlideBegin, onReleased);
        MainLogic.Events.register(EventName.KittyJumpBegin, onJumped);
	    MainLogic.Events.register(EventName.GameOver, onGameOver);
	}

	private void readySlideDemo()
	{
		fadeoutColorAnim.reset();
		// The slide demo shrinks the paw from pushed back to base while it fades; looping makes
		// the demo repeat.
		fadeoutScaleAnim.reset(pushedScale, baseScale, fadeoutTime);
		fadeoutColorAnim.Looping = true;
		fadeoutScaleAnim.Looping = true;
	}
	private void readyJumpDemo()
	{
		fadeoutColorAnim.reset();
		fadeoutScaleAnim.reset(pushedScale, baseScale, fadeoutTime);
		// The jump demo moves the paw from its current world position up by moveUpOffset over
		// fadeoutTime.
		fadeoutMoveAnim.reset(pawTr.position, pawTr.position + moveUpOffset, fadeoutTime);
		fadeoutColorAnim.Looping = true;
		fadeoutScaleAnim.Looping = true;
		fadeoutMoveAnim.Looping = true;
	}
	/// <summary>
	/// The live handlers call this so their tweens stop after one pass instead of repeating like
	/// the demos.
	/// </summary>
	private void removeLooping()
	{
		fadeoutColorAnim.Looping = false;
		fadeoutScaleAnim.Looping = false;
		fadeoutMoveAnim.Looping = false;
	}

	private void onPressed(object sender, object args)
	{				       
		putPaw(false);
		paw.color = Color.white;
		ring.color = Color.white;      
		pawTr.localPosition = Vector3.zero;
		// Restarts the press from baseScale and clears any looping left over from a demo before
		// the paw is shown.
		fadeoutScaleAnim.reset(baseScale, pushedScale, pushTime);
		removeLooping();
		gameObject.SetActive(true);
		state = State.Active;
	 }
	   
	private void onReleased(object sender, object args)
	{		      
		fadeoutColorAnim.reset();			
		// Starts from the current scale, so a release mid-press shrinks back smoothly from
		// wherever the paw got to.
		fadeoutScaleAnim.reset(pawTr.localScale, baseScale, pushTime);
		removeLooping();
		state = State.FadeOut;
	}
		
	private void onJumped(object sender, object args)
	{
		fadeoutColorAnim.reset();	
		// Moves from the paw's present position, so the rise starts where the finger left.
		fadeoutMoveAnim.reset(pawTr.position, pawTr.position + moveUpOffset, fadeoutTime);
		fadeoutScaleAnim.reset(pawTr.localScale, baseScale, pushTime);
		removeLooping();
		state = State.FadeOutUp;
	}

    private void onGameOver(object sender, object args)
	{
		// Hides the paw and resets its colours through toggle.
		toggle(false);
	}
}
