/*
 * Turns mouse or touch input into game commands each frame. Escape, and presses on colliders in
 * the uiLayer mask, are handled first. Otherwise, while the game runs or a tutorial pause allows
 * control, a press below the dead zone starts the kitty running. Dragging upward past the
 * threshold makes it jump, and releasing before that makes it slide. During other tutorial pauses,
 * a click resumes play and ends the tutorial. Input is ignored while the purchase view or the
 * prompt dialog is open.
 */
using UnityEngine;
using Dratetix;


public class TestDriver : MonoBehaviour
{

	public float threshold = 0.05f;
	public int uiLayer = 32;
	public ConfirmDialog promptDlg;
	public GUITexture deadZoneRef;
	public bool tutoringControl = true;
	
	
	/// <summary>
	/// In pixels; for example, 0.05 of a 1080-pixel screen is 54 pixels of upward drag.
	/// </summary>
	protected float acturalThreshold;
	
	private bool runIssued;
	public bool pressed;
	private bool pressedObjButton;
	private bool inPurchaseView;
	private Vector3 startPt;
	/// <summary>
	/// A press at or above this pixel height does not start running. Without a reference texture,
	/// it is the full screen height, so any on-screen press qualifies.
	/// </summary>
	private int deadZoneY;
	private RaycastHit hitInfo;
	
	void Start()
	{
		MainLogic.Events.register(EventName.RunTutorBegin, onRunTutorBegin);
		MainLogic.Events.register(EventName.SlideTutorBegin, onSlideTutorBegin);
		MainLogic.Events.register(EventName.JumpTutorBegin, onJumpTutorBegin);
		MainLogic.Events.register(EventName.GoalTutorBegin, onGoalTutorBegin);
		MainLogic.Events.register(EventName.ResetEnd, onGameRestarted);
		MainLogic.Events.register(EventName.onSardinePnlToggled, onSardinePnlToggle);
		MainLogic.Events.register(EventName.ToggleControlForPurchase, onSardinePnlToggle);
		
		acturalThreshold = Screen.height*threshold;
		
		if(deadZoneRef!=null)
		{
			AdjustUI.adjust(deadZoneRef);
			deadZoneY = (int)deadZoneRef.pixelInset.y;
			// The texture only serves to measure the zone and is hidden once its inset has been
			// read.
			deadZoneRef.gameObject.SetActive(false);
		}
		else
		{
			deadZoneY = Screen.height;
		}
	}
	
	
	void Update()
	{
		if(inPurchaseView || promptDlg.InModal)
		{
			return;
		}
		
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			MainLogic.getInstance().execute(Command.Escape, null);
		}
		else if(Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, float.PositiveInfinity, uiLayer))
		{
			pressedObjButton = true;
			MainLogic.Events.trigger(EventName.ObjectButtonDown, this, hitInfo.collider.tag);
			
		}
		else if(pressedObjButton && Input.GetMouseButtonUp(0) && !MainLogic.getInstance().GameOver)
		{
			pressedObjButton = false;
			MainLogic.Events.trigger(EventName.ObjectButtonUp, this, hitInfo.collider.tag);
		}
		else if(MainLogic.getInstance().GameRunning ||
		        (tutoringControl && MainLogic.getInstance().GamePausedForTutorial && 
		         !MainLogic.getInstance().inDemo))
		{
			if (MainLogic.getInstance().CanControlKitty)
			{
				if (!pressed && Input.GetMouseButtonDown(0) && Input.mousePosition.y < deadZoneY)
				{
					MainLogic.getInstance().execute(Command.BeginKittyRun, null);
					pressed = true;
					startPt = Input.mousePosition;
				}
				else if (pressed && (Input.mousePosition.y - startPt.y) >= acturalThreshold)
				{
					pressed = false;
					MainLogic.getInstance().execute(Command.KittyJump, null);
				}
				else if (pressed && Input.GetMouseButtonUp(0))
				{
					pressed = false;
					MainLogic.getInstance().execute(Command.BeginKittySlide, null);
				}
			}
		}
		else if(MainLogic.getInstance().GamePausedForTutorial && !MainLogic.getInstance().inDemo)
		{

			// This branch runs when tutoringControl is off or the kitty cannot be controlled; the
			// press and release together make one click.
			if (!pressed && Input.GetMouseButtonDown(0))
			{
				pressed = true;
			}
			else if (pressed && Input.GetMouseButtonUp(0))
			{
				pressed = false;
				MainLogic.getInstance().execute(Command.ResumeGame, null);
				MainLogic.Events.trigger(EventName.TutorialEnd, null, null);
			}
		}
	}
	
	
	private void onRunTutorBegin(object sender, object args)
	{
		tutoringControl = true;
	}
	
	
	private void onSlideTutorBegin(object sender, object args)
	{
		tutoringControl = true;
	}
	
	
	private void onJumpTutorBegin(object sender, object args)
	{
		tutoringControl = true;
	}
	
	
	private void onGoalTutorBegin(object sender, object args)
	{
		// Turns off kitty control during tutorial pauses, so those pauses fall to the
		// click-to-resume branch.
		tutoringControl = false;
	}
	
	
	private void onGameRestarted(object sender, object args)
	{
		pressed = false;
		pressedObjButton = false;
		inPurchaseView = false;
	}

	
	private void onSardinePnlToggle(object sender, object args)
	{
		// Both toggle events flip the same flag, so open and close events must alternate; a
		// restart forces it back to false.
		inPurchaseView = !inPurchaseView;	
	}
}
