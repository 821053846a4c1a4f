/*
 * Runs the first-play tutorial as a state machine fed by MainLogic's event hub. A kitty landing,
 * or the first jump box after landing, pauses the game and shows the run instruction and a control
 * demo; when the demo completes, running moves the state to RunPractice. FixedUpdate then watches
 * the kitty's speed to show the slide or jump instruction, performing that move enters the
 * practice state, and the next KittyPreTransitionEnd shows the round or game goal. tutoringSlide
 * picks the lesson, and the persisted TutorialFlags bits say which lessons remain; when both are
 * seen the component disables itself.
 */
using UnityEngine;
using Dratetix;

public class TutorialPlayer : MonoBehaviour
{
	public NeoKitty cat;	// only affects in logic, not UI
	public TouchPaw paw;
	public bool needTutor = true;
	public ControlDemo demoPanel;
	
	public GUITexture tutorImg;
	public GUITexture goalImg;
		
	public Texture[] instructionsEn;
	public Texture[] instructionsCn;
	public Texture[] goalsEn;
	public Texture[] goalsCn;
	
	/// <summary>
	/// Active texture set, picked by language in initialize and indexed by the INSTRUCTION_ and
	/// GOAL_ constants.
	/// </summary>
	public Texture[] instructions;
	public Texture[] goals;
	
	/// <summary>
	/// Indexed by MainLogic.getPawAnchorIndex().
	/// </summary>
	public Vector3[] pawAnchors;
	
	protected bool catLanded = false;
	/// <summary>
	/// Set when the first jump box arrives before the kitty has landed, so the landing starts the
	/// jump lesson instead of the slide lesson.
	/// </summary>
	protected bool firstJumpType = false;
	
	// State in tutorial.
	public enum TutorialState
	{
		Inactive,
		InDemo,
		RunTutor,
		RunPractice,
		SlideTutor,
		SlidePractice,
		JumpTutor,
		JumpPractice,
		ShowGoal
	};
	
	public TutorialState state = TutorialState.Inactive;
	/// <summary>
	/// State entered when the control demo reports DemoCompleted.
	/// </summary>
	public TutorialState nextState;
	
	private static int INSTRUCTION_RUN = 0;
	private static int INSTRUCTION_SLIDE = 1;
	private static int INSTRUCTION_JUMP = 2;
	private static int GOAL_ROUND = 0;
	private static int GOAL_GAME = 1;
	
	// Assumption: we should trigger SmallJump in first two boxes to attract a new player's attention.
	protected bool tutoringSlide = true;
	
	/// <summary>
	/// Kitty speeds that trigger the slide or jump instruction during RunPractice.
	/// </summary>
	public float slideTriggerSpeed;
	public float jumpTriggerSpeed;
	
	protected Vector3 startPos;
	
	private bool initialized;
	
	private bool slideTutorShown = false;
	private bool jumpTutorShown = false;
	
	private float gestureTicks = 0.0f;
	private int count = 0;

	public void reset()
	{
		catLanded = false;
		firstJumpType = false;
		
		// A lesson counts as shown when its TutorialFlags bit is clear; the flags are re-read on
		// every reset.
		slideTutorShown = !TutorialFlags.getField(TutorialFlags.TUT_SHOW_SLIDE);
		jumpTutorShown = !TutorialFlags.getField(TutorialFlags.TUT_SHOW_JUMP);
		
		tutorImg.gameObject.SetActive(false);
		goalImg.gameObject.SetActive(false);
		state = TutorialState.Inactive;
	}
		
	void Start()
	{
		if(!initialized) initialize();
	}

	void FixedUpdate()
	{
		// onReachSpeed moves the state out of RunPractice, so each lesson's instruction fires
		// once.
		if(state == TutorialState.RunPractice)
			if(MainLogic.getInstance().GameRunning && cat.IsRunning)
			{
				if(tutoringSlide && !slideTutorShown && cat.reachSpeed(slideTriggerSpeed))
					onReachSpeed(this, this);
				else if(!tutoringSlide && !jumpTutorShown && cat.reachSpeed(jumpTriggerSpeed))
					onReachSpeed(this, this);
			}
	}
	
	private void initialize()
	{
		// AdjustUI multiplies current values, so these images must be scaled only once.
		AdjustUI.adjust(tutorImg);
		AdjustUI.adjust(goalImg);
		
		if(MainLogic.getInstance().ChineseVersion)
		{
			instructions = instructionsCn;
			goals = goalsCn;
		}
		else
		{
			instructions = instructionsEn;
			goals = goalsEn;
		}
		
		slideTutorShown = !TutorialFlags.getField(TutorialFlags.TUT_SHOW_SLIDE);
		jumpTutorShown = !TutorialFlags.getField(TutorialFlags.TUT_SHOW_JUMP);
		
		registerEvents();
		initialized = true;
		state = TutorialState.Inactive;
		// Disabling stops FixedUpdate but not the handlers already registered on the hub.
		checkTurnedOn();
	}
	
	// If we have seen tutorials, we don't have to refresh.
	private void checkTurnedOn()
	{
		if(slideTutorShown && jumpTutorShown)
			enabled = false;
	}

	private void registerEvents()
	{
		MainLogic.Events.register(EventName.KittyLanded, onKittyLanded);
		MainLogic.Events.register(EventName.FirstJumpBox, onFirstJumpBox);
		MainLogic.Events.register(EventName.KittyPreTransitionEnd, onCompleteTutor);
		MainLogic.Events.register(EventName.DemoCompleted, onDemoCompleted);
		
		MainLogic.Events.register(EventName.KittyRunBegin, onKittyRun);
		MainLogic.Events.register(EventName.KittySlideBegin, onKittySlide);
		MainLogic.Events.register(EventName.KittyJumpBegin, onKittyJump);
		MainLogic.Events.register(EventName.TutorialEnd, onTutorialEnd);
	}
	
	private void unregisterEvents()
	{
		MainLogic.Events.unregister(EventName.KittyLanded, onKittyLanded);
		MainLogic.Events.unregister(EventName.FirstJumpBox, onFirstJumpBox);
		MainLogic.Events.unregister(EventName.KittyPreTransitionEnd, onCompleteTutor);
		MainLogic.Events.unregister(EventName.DemoCompleted, onDemoCompleted);

		MainLogic.Events.unregister(EventName.KittyRunBegin, onKittyRun);
		MainLogic.Events.unregister(EventName.KittySlideBegin, onKittySlide);
		MainLogic.Events.unregister(EventName.KittyJumpBegin, onKittyJump);
		MainLogic.Events.unregister(EventName.TutorialEnd, onTutorialEnd);
	}
		
	// Show basic instruction in state RunTutor.
	private void onKittyLanded(object sender, object args)
	{
		catLanded = true;
		
		// Example: slide seen, jump unseen and no jump box yet means nothing happens here;
		// onFirstJumpBox starts the jump lesson later.
		if( (!slideTutorShown && !firstJumpType) || (!jumpTutorShown && firstJumpType) )
		{
			tutorImg.gameObject.SetActive(true);
			tutorImg.texture = instructions[INSTRUCTION_RUN];
						
			paw.putPaw( pawAnchors[MainLogic.getInstance().getPawAnchorIndex()] );
			paw.toggle(true);

			// The demo's DemoCompleted moves the state from InDemo to nextState.
			MainLogic.getInstance().execute( Command.PauseForTutorial, null );
			MainLogic.Events.trigger( EventName.RunTutorBegin, this, null );
			
			tutoringSlide = !firstJumpType;
			nextState = TutorialState.RunTutor;
			state = TutorialState.InDemo;
			
			demoPanel.show(tutoringSlide);
		}
	}
	
	private void onFirstJumpBox(object sender, object args)
	{
		if(!jumpTutorShown)
		{
			// Landing has not happened yet, so the lesson is deferred to onKittyLanded, which then
			// teaches the jump.
			if(!catLanded)	firstJumpType = true;	// wait for KittyLanded notification
			else	// assume onKittyLanded already handled RunTutor state
			{
				tutorImg.gameObject.SetActive(true);
				tutorImg.texture = instructions[INSTRUCTION_RUN];
				
				paw.putPaw( pawAnchors[MainLogic.getInstance().getPawAnchorIndex()] );
				paw.toggle(true);
				
				MainLogic.getInstance().execute( Command.PauseForTutorial, null );
				MainLogic.Events.trigger( EventName.RunTutorBegin, this, null );
				// Forces the jump lesson even if landing already chose the slide lesson.
				tutoringSlide = false;
				nextState = TutorialState.RunTutor;
				state = TutorialState.InDemo;
				
				demoPanel.show(tutoringSlide);
			}
		}
	}

	/// <summary>
	/// Called directly from FixedUpdate with this as sender; it is not registered on the hub.
	/// </summary>
	private void onReachSpeed(object sender, object args)
	{
		// corresponding to RunPractice
		if(tutoringSlide)
		{
			tutorImg.gameObject.SetActive(true);
			tutorImg.texture = instructions[INSTRUCTION_SLIDE];
			paw.demoSlide();
				
			MainLogic.getInstance().execute( Command.PauseForTutorial, null );
			MainLogic.Events.trigger( EventName.SlideTutorBegin, this, null );
			state = TutorialState.SlideTutor;
		}
		else
		{
			tutorImg.gameObject.SetActive(true);
			tutorImg.texture = instructions[INSTRUCTION_JUMP];		// no need for Gesture
			paw.demoJump();
 			
			MainLogic.getInstance().execute( Command.PauseForTutorial, null );
			MainLogic.Events.trigger( EventName.JumpTutorBegin, this, null );
			state = TutorialState.JumpTutor;
		}
	}
		
	private void onKittyRun(object sender, object args)
	{
		// Any move hides the instruction, but the state advances only from the matching tutor
		// state.
		tutorImg.gameObject.SetActive(false);
		if(state == TutorialState.RunTutor)
			state = TutorialState.RunPractice;
	}
	
	private void onKittySlide(object sender, object args)
	{
		tutorImg.gameObject.SetActive(false);
		if(state == TutorialState.SlideTutor)
			state = TutorialState.SlidePractice;
	}
	
	private void onKittyJump(object sender, object args)
	{
		tutorImg.gameObject.SetActive(false);
		if(state == TutorialState.JumpTutor)
			state = TutorialState.JumpPractice;
	}
	
	private void onTutorialEnd(object sender, object args)
	{
		tutorImg.gameObject.SetActive(false);
		goalImg.gameObject.SetActive(false);
		

		// The event follows tutoringSlide, the lesson this run was teaching.
		if(tutoringSlide)
			MainLogic.Events.trigger( EventName.SlideTutorShown, this, null );
		else
			MainLogic.Events.trigger( EventName.JumpTutorShown, this, null );
		
		state = TutorialState.Inactive;
		checkTurnedOn();
	}
	
	private void onCompleteTutor(object sender, object args)
	{
		// RunPractice also qualifies, so reaching the transition before the move was tried still
		// ends the lesson.
		if((state == TutorialState.SlidePractice) ||
			(state == TutorialState.RunPractice))
		{
			if(tutoringSlide && !slideTutorShown)
			{
				goalImg.gameObject.SetActive(true);
				goalImg.texture = goals[GOAL_ROUND];
				
				// Marked shown here, before TutorialEnd, so FixedUpdate cannot trigger this lesson
				// again.
				slideTutorShown = true;
				
				MainLogic.getInstance().execute( Command.PauseForTutorial, null );
				MainLogic.Events.trigger( EventName.GoalTutorBegin, this, null );
				state = TutorialState.ShowGoal;
			}
		}
		
		// After the first block sets ShowGoal, this test fails, so only one goal is shown per
		// call.
		if( (state == TutorialState.JumpPractice) ||
			(state == TutorialState.RunPractice))
		{
			if(!tutoringSlide && !jumpTutorShown)
			{
				goalImg.gameObject.SetActive(true);
				goalImg.texture = goals[GOAL_GAME];
				
				jumpTutorShown = true;
				
				MainLogic.getInstance().execute( Command.PauseForTutorial, null );
				MainLogic.Events.trigger( EventName.GoalTutorBegin, this, null );
				state = TutorialState.ShowGoal;
			}
		}
	}
	
	private void onDemoCompleted(object sender, object args)
	{
		// Restores the state saved when the demo started, normally RunTutor.
		state = nextState;
	}
}
