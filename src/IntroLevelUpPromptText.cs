/*
 * Animates a legacy GUIText prompt through pop-in, display and fade-out states, then deactivates
 * itself until prompt is called again. Progress only advances while the game is running.
 */
using UnityEngine;
using Dratetix;

public class IntroLevelUpPromptText : MonoBehaviour {
	protected enum State {
		Idle,
		PopIn,
		Display,
		FadeOut,
	}
	
	public float popTime = 0.5f;
	public float showTime = 1f;
	public float fadeTime = 0.5f;
	public float popRatio = 1.5f;
	
	protected State state;
	protected Color originColor;
	
	
	bool prompting;
	
	float baseSize;
	float popSize;
	
	ParamAnimation<float> popAnim;
	
	float lifeTicks;
	float fadeTicks;
	
	Color tempColor;
	
	#region Unity lifetime
	
	void Start() {
		AdjustUI.adjust(this.guiText);
		
		baseSize = guiText.fontSize;
		// e.g. a 20-point base with popRatio 1.5 gives a 30-point pop size; sizes are truncated to
		// int when applied.
		popSize = baseSize * popRatio;
		
		originColor = this.guiText.color;
		
		popAnim = new ParamAnimation<float>(baseSize, popSize, popTime, new PeakFloatAnimator());
		
		state = State.Idle;
		
		this.gameObject.SetActive(false);
	}

	void Update() {
		if (state != State.Idle && MainLogic.getInstance().GameRunning) {
			switch (state) {
			case State.PopIn:
				guiText.fontSize = (int)popAnim.progress(Time.deltaTime);
				if (popAnim.Completed) {
					lifeTicks = 0f;
					state = State.Display;
				}
				break;
			case State.Display:
				lifeTicks += Time.deltaTime;
				if (lifeTicks >= showTime) {
					fadeTicks = 0f;
					state = State.FadeOut;
				}
				break;
			case State.FadeOut:
				tempColor = this.guiText.color;
				// Alpha is computed before the tick is added, so the first frame is fully opaque;
				// e.g. with fadeTime 0.5, alpha is 0.5 after 0.25 seconds.
				tempColor.a = Mathf.Lerp(1.0f, 0f, fadeTicks/fadeTime);
				this.guiText.color= tempColor;
				fadeTicks += Time.deltaTime;
				if (fadeTicks >= fadeTime) {
					state = State.Idle;
					this.gameObject.SetActive(false);
				}
				break;
			}
		}
	}
	
	#endregion
	#region Public
	
	
	public void prompt(string message) {
		this.guiText.text = message;
		// Restoring the original color undoes any alpha left by an earlier fade, and activating
		// the object lets Update run again.
		this.guiText.color = originColor;
		popAnim.reset();
		state = State.PopIn;
		this.gameObject.SetActive(true);
	}


	#endregion//#-Public
}
