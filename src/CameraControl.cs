/*
 * Drives a camera rig made of a pivot transform (pivotTr) and this transform, which sits under it
 * and zooms by moving along its own forward axis. Callers set pan, rotation and zoom targets with
 * panTo, rotateTo and zoomTo, then call beginMoving, and Update plays all three together until
 * each completes. extendBound grows an x–z rectangle as courses are laid. On game over the rig
 * pans to that rectangle's centre while pulling back. A jump event interrupts any state with a
 * vertical hop of this transform, and the interrupted state resumes afterwards.
 */
using System;
using UnityEngine;
using Dratetix;
public class CameraControl : MonoBehaviour {
	public enum State {InPosition, Moving, Zooming, Tilting};

	public Transform pivotTr;
    public State state;
    public float Angle 
    {
        get { return pivotTr.localEulerAngles.y; }
    }

    protected bool initialized = false;
	/// <summary>
	/// Rectangle on the ground plane: bounds.x and width run along world x, bounds.y and height
	/// along world z.
	/// </summary>
	protected Rect bounds;
    
    private ParamAnimation<Vector3> panAnim, jumpAnim, wholeAnim;
    private ParamAnimation<float> rotateAnim, zoomAnim;

    /// <summary>
    /// currentZoom is the total forward offset applied by zooming; it is updated only when a Moving
    /// pass finishes.
    /// </summary>
    private float jumpTime = 1, jumpHeight = 2, wholeTime = 5, currentZoom, zoomThreshold = 20, wholeZoom;
    
    private Vector3 pivotPos, originPos, jumpStart, jumpOver;

    private State tiltFrom;

    /// <summary>
    /// Only sets up the animation, starting from the pivot's current position; nothing moves until
    /// beginMoving puts the rig in Moving. rotateTo and zoomTo work the same way.
    /// </summary>
    public void panTo(Vector3 target, float time)
    {
        panAnim.reset(pivotTr.position, target, time);
    }

    public void rotateTo(float target, float time)
    {
        rotateAnim.reset(pivotTr.localEulerAngles.y, target, time);
    }

    public void zoomTo(float target, float time)
    {
        zoomAnim.reset(currentZoom, target, time);
    }

    public void beginMoving()
    {
        state = State.Moving;
    }

	// re-creates bounds encompassing entire play area
	public void reset()
	{
		bounds = new Rect(-1.5f, -1.5f, 3, 3);
        pivotTr.position = pivotPos;
        transform.localPosition = originPos;
        currentZoom = 0;
        // A zero-distance zoom keeps zoomAnim at 0, matching currentZoom, until zoomTo or game
        // over gives it a new range.
        zoomAnim.reset(0, 0, 1);
        zoomAnim.setTime(0);
        state = State.InPosition;
    }


	// extends bounds in accordance to the specified course
	public void extendBound(Course course, float cakeWidth)
	{
		float outBound;
		// Only direction indices 0, 1 and 2 grow the rectangle, and only outward; any other index,
		// or a course ending inside the rectangle, leaves bounds unchanged.
		int dirIndex = course.DirectionIdx;
		switch (dirIndex)
		{
		case 0: // x-
			outBound = course.Origin.x - cakeWidth * course.Length;
			if (outBound < bounds.x)
			{
				// Moves the left edge out and keeps the right edge fixed: origin.x 0, cakeWidth 1
				// and length 3 give outBound -3, width 3 + 1.5 = 4.5 and x -3, so the right edge
				// stays at 1.5.
				bounds.width += bounds.x - outBound;
				bounds.x = outBound;
			}
			break;
        case 1: // z+
			outBound = course.Origin.z + cakeWidth * course.Length;
			// For z+ the far edge goes to the course end plus half a cake: origin.z 0, cakeWidth 1
			// and length 3 give height 3 + 1.5 + 0.5 = 5.
			if (outBound > bounds.y + bounds.height)
				bounds.height = outBound - bounds.y + cakeWidth * 0.5f;
			break;
        case 2: // x+
			outBound = course.Origin.x + cakeWidth * course.Length;
			if (outBound > bounds.x + bounds.width)
				bounds.width = outBound - bounds.x + cakeWidth * 0.5f;
			break;
		}
	}

    void Awake()
    {
        // The flag makes the one-time setup run only once per component.
        if (!initialized)
            initialize();    
        state = State.InPosition;
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case State.Moving:
                // Pan writes an absolute position, while rotation and zoom below apply only the
                // change since the last frame, so they add onto whatever rotation and offset the
                // rig already has.
                pivotTr.position = panAnim.progress(Time.deltaTime);
                rotateAnim.progress(Time.deltaTime);
                pivotTr.Rotate(0, rotateAnim.CurrentValue - rotateAnim.PrevValue, 0);
                zoomAnim.progress(Time.deltaTime);
                transform.Translate((zoomAnim.CurrentValue - zoomAnim.PrevValue) * Vector3.forward);
                if (panAnim.Completed && rotateAnim.Completed && zoomAnim.Completed)
                {
                    state = State.InPosition;
                    // currentZoom is stored only here, so a later zoomTo starts from where the
                    // last finished Moving pass left the camera.
                    currentZoom = zoomAnim.CurrentValue;
                }
                break;
            case State.Zooming:
                pivotTr.position = wholeAnim.progress(Time.deltaTime);
                zoomAnim.progress(Time.deltaTime);
                transform.Translate((zoomAnim.CurrentValue - zoomAnim.PrevValue) * Vector3.forward);
                // Only the pan decides when this ends; the zoom runs over the same wholeTime.
                if (wholeAnim.Completed)
                    state = State.InPosition;
                break;
            case State.Tilting:
                transform.localPosition = jumpAnim.progress(Time.deltaTime);
                if (jumpAnim.Completed)
                {
                    // Snaps back to the start exactly, since the curve may not land precisely on
                    // its first value, then finishes the move or zoom that the jump interrupted.
                    transform.localPosition = jumpStart;
                    state = tiltFrom;
                }
                break;
        }
    }

    #region private

    /// <summary>
    /// Records the starting pivot and camera positions that reset() returns to. The animations are
    /// built before reset is called because reset uses zoomAnim.
    /// </summary>
    private void initialize()
    {
        pivotPos = pivotTr.position;
        originPos = transform.localPosition;

        bounds = new Rect(-1.5f, -1.5f, 3, 3);

        panAnim = new ParamAnimation<Vector3>(Vector3.zero, Vector3.one, 1, new LinearVector3Animator());
        jumpAnim = new ParamAnimation<Vector3>(Vector3.zero, Vector3.one, jumpTime, new PolaVector3Animator(0.5f));
        wholeAnim = new ParamAnimation<Vector3>(Vector3.zero, Vector3.one, wholeTime, new LinearVector3Animator());
        rotateAnim = new ParamAnimation<float>(0, 1, 1, new LinearFloatAnimator());
        zoomAnim = new ParamAnimation<float>(0, 1, 1, new LinearFloatAnimator());

        reset();

        // When MainLogic has no event hub yet, the jump and game-over handlers are never
        // registered.
        if (MainLogic.Events != null)
        {
            MainLogic.Events.register(EventName.KittyJumpBegin, onKittyJump);
            MainLogic.Events.register(EventName.GameOver, onGameOver);
        }

        initialized = true;
    }

    private void onKittyJump(System.Object sender, System.Object args)
    {
        float vY = (float)args;
        // Hop duration scales with the jump's upward speed over gravity: vY 9.81 with gravity
        // -9.81 gives 1 × 1.8 = 1.8 s. The target is jumpHeight (2) units above the current local
        // position.
        float t = Mathf.Abs(vY / Physics.gravity.y) * 1.8f;
        jumpStart = transform.localPosition;
        jumpOver = jumpStart + Vector3.up * jumpHeight;

        jumpAnim.reset(jumpStart, jumpOver, t);
        // A jump that arrives mid-hop keeps the original state to return to; saving Tilting here
        // would leave the rig stuck in Tilting once the hop ended.
        if (state != State.Tilting)
            tiltFrom = state;
        state = State.Tilting;
    }

    private void onGameOver(System.Object sender, System.Object args)
    {
        // Centre of the laid-out area at ground height; dist is the area's diagonal.
        Vector3 center = new Vector3(bounds.x + bounds.width * 0.5f, 0, bounds.y + bounds.height * 0.5f);
        float dist = new Vector2(bounds.width, bounds.height).magnitude;
        
        // Chooses how far to pull back. With currentZoom -1 the limit is 20, so a 3×3 area
        // (diagonal about 4.24) gives wholeZoom -5.24. With currentZoom 0 the limit is 0, any area
        // exceeds it, and wholeZoom stays 0.
        if (dist > Mathf.Abs(currentZoom * zoomThreshold))
            wholeZoom = currentZoom * (zoomThreshold + 1);
        else
            wholeZoom = currentZoom - dist;
        
        wholeAnim.reset(pivotTr.position, center, wholeTime);
        zoomAnim.reset(currentZoom, wholeZoom, wholeTime);

        state = State.Zooming;
    }

    #endregion private

}
