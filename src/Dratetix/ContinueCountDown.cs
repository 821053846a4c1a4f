/*
 * Runs the continue dialog shown at game over as a small state machine driven by Update. On the
 * move-in event, moveIn slides the panel past its resting point and shakes it back, after which
 * countDown shrinks a timer bar. When the bar runs out, or after skip or a spent continue, moveOut
 * shakes and then slides the panel away. The end of the slide either resurrects the game or fires
 * ResurrectCountDownEnd, depending on moveOutForContinue. spendUsage charges the continue cost and
 * starts an indicator's spend animation. ResetEnd restores the indicators and parks the panel.
 */
using UnityEngine;

namespace Dratetix {
public sealed class ContinueCountDown : MonoBehaviour {

	public GUIText title;
	public GUIText titleMark;
	public GUIText freeLabel;

	public GUITexture dlgFrame;

	public GUITexture costIcon;
	public GUITexture barFrame;
	public GUITexture barFill;
	public GUIText costText;
	
	public ContinueIndicator[] indicators;
	public ContinueButton continueBtn;

	/// <summary>
	/// Spending has no case in Update, so the panel holds still until usageSpent is called.
	/// </summary>
	public enum State {
		Idle, MovingIn, MovingOut, CountingDown, Spending
	};
	public State state;
	
	public float moveInTime = 0.3f;
	public float moveOutTime = 0.3f;
	public float shakeTime = 0.15f;
	public float countDownTime = 4f;

	public Vector3 moveInStart;
	public Vector3 displayPos;
	public Vector3 shakeOffset;

	private bool shaking;
	private bool initialized;
	private bool moveOutForContinue;
	
	private ParamAnimation<float> timerAnim;
	private ParamAnimation<Vector3> slideAnim;
	private ParamAnimation<Vector3> shakeAnim;
	
	private float barWidth;
	private Rect barInset;

	private float ticks;

	public void skip() {
		moveOut(null, null);
	}
	
	/// <summary>
	/// The indicator is chosen by MainLogic's current continue index.
	/// </summary>
	public void spendUsage(int idx = 0) {
		MainLogic.getInstance().execute(Command.ConsumeSardine,
		                                MainLogic.getInstance().getContinueCost());
		indicators[MainLogic.getInstance().getContinueIndex()].spend();
		state = State.Spending;
	}
	
	/// <summary>
	/// Setting the flag makes the coming move-out end in ResurrectGame instead of the
	/// count-down-end event.
	/// </summary>
	public void usageSpent() {		
		moveOutForContinue = true;
		moveOut(null, null);	
	}
	
	private void Start() {
		initialize();
		
		if(MainLogic.Events != null) {
			MainLogic.Events.register(EventName.ContinueDlgMoveInBegin, moveIn);
			MainLogic.Events.register(EventName.ResetEnd, reset);
		}
	}
	
	private void Update() {
		switch(state) {
		// Moving in slides first and then shakes. Moving out does the reverse, shaking first and
		// then sliding.
		case State.MovingIn:
			if(!shaking) {
				transform.position = slideAnim.progress(Time.deltaTime);
				if(slideAnim.Completed) {
					shaking = true;
				}
			} else {
				transform.position = shakeAnim.progress(Time.deltaTime);
				if(shakeAnim.Completed) {
					shaking = false;
					countDown(null, null);
				}
			}
			break;
		case State.MovingOut:
			if(!shaking) {
				transform.position = slideAnim.progress(Time.deltaTime);
				if(slideAnim.Completed) {
					continueBtn.enable();
					if(moveOutForContinue) {
						moveOutForContinue = false;
						MainLogic.getInstance().execute(Command.ResurrectGame, null);
					} else {
						MainLogic.Events.trigger(EventName.ResurrectCountDownEnd, this, null);
					}
					state = State.Idle;
				}
			} else {
				transform.position = shakeAnim.progress(Time.deltaTime);
				if(shakeAnim.Completed) {
					shaking = false;
				}
			}
			break;
		case State.CountingDown:
			// The bar width drops linearly from barWidth to 0 over countDownTime. With 200 pixels
			// and 4 seconds, it loses 50 pixels per second.
			barInset.width = timerAnim.progress(Time.deltaTime);
			barFill.pixelInset = barInset;
			if(timerAnim.Completed) {
				moveOut(null, null);
			}
			break;
		}
	}
	
	private void initialize() {
		if(!initialized) {
			AdjustUI.adjust(title);
			AdjustUI.adjust(titleMark);
			AdjustUI.adjust(freeLabel);
			AdjustUI.adjust(costText);
			AdjustUI.adjust(dlgFrame);
			AdjustUI.adjust(costIcon);
			AdjustUI.adjust(barFrame);
			AdjustUI.adjust(barFill);
			// Read after AdjustUI, so the full width reflects the adjusted layout.
			barInset = barFill.pixelInset;
			barWidth = barInset.width;

			for(int i = 0; i < indicators.Length; i++) {
				indicators[i].initialize();
			}
			
			timerAnim = new ParamAnimation<float>(barWidth, 0, countDownTime,
			                                          new LinearFloatAnimator());																		
			slideAnim = new ParamAnimation<Vector3>(moveInStart, displayPos, 
			                                         moveInTime, new LinearVector3Animator());
			// These endpoints are placeholders; moveIn and moveOut reset them before each use.
			shakeAnim = new ParamAnimation<Vector3>(Vector3.zero, Vector3.one, shakeTime, new LinearVector3Animator());
			state = State.Idle;
			initialized = true;
		}
	}

	public void moveIn(object sender, object args) {
		barInset.width = barWidth;
		barFill.pixelInset = barInset;

		int cost = MainLogic.getInstance().getContinueCost();
		// A zero cost shows the free label in place of the icon and number.
		if(cost == 0) {
			freeLabel.gameObject.SetActive(true);
			costText.gameObject.SetActive(false);
			costIcon.gameObject.SetActive(false);
		} else {
			freeLabel.gameObject.SetActive(false);
			costText.gameObject.SetActive(true);
			costIcon.gameObject.SetActive(true);
		}
		costText.text = cost.ToString();
	
		transform.position = moveInStart;
		// The slide overshoots to displayPos plus shakeOffset, and the shake then settles the
		// panel back onto displayPos.
		slideAnim.reset(moveInStart, displayPos + shakeOffset, moveInTime);
		shakeAnim.reset(displayPos + shakeOffset, displayPos, shakeTime);
		shaking = false;
		state = State.MovingIn;
	}
	
	public void moveOut(object sender, object args) {		
		// The panel snaps to displayPos first, so move-out starts from a known point even if it
		// interrupts the count-down.
		transform.position = displayPos;
		shakeAnim.reset(displayPos, displayPos + shakeOffset, shakeTime);
		slideAnim.reset(displayPos + shakeOffset, moveInStart, moveOutTime);
		shaking = true;
		state = State.MovingOut;
	}
	
	public void reset(object sender, object args) {	
		for(int i = 0; i < indicators.Length; i++) {
			indicators[i].regain();
		}
		transform.position = moveInStart;
		state = State.Idle;
	}
	
	public void countDown(object sender, object args) {
		// The timer is rewound to the full width for each count-down.
		timerAnim.reset();
		state = State.CountingDown;
	}	
}
}
