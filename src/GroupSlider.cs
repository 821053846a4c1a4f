/*
 * Slides a UI group between screen-relative in and out positions, starting each slide with a short
 * random shake. The shake and the slide are two animations played back to back in Update, the
 * shake ending where the slide begins, and GroupInPosition is raised when the slide finishes.
 * slideOut is wired to a title control event chosen by forTitleUI.
 */
using System;
using UnityEngine;
using Dratetix;

public sealed class GroupSlider : MonoBehaviour {
	#region Instance veriables

	public RectTransform rectTr;
	public float slideTime = 0.3f;
	public float shakeTimeRange = 0.2f;
	public bool forTitleUI = true;
	
	public Vector3 inPos;
	public Vector3 outPos;
	public Vector3 shakeDirection;
	
	private bool inMotion;
	private bool slidingOut = true;
	private bool preSlideShaking;
	private ParamAnimation<Vector3> slideAnim;
	private ParamAnimation<Vector3> shakeAnim;
	private float shakeCoeff = 0.3f;
	#endregion

	#region Unity lifecycle

	void Awake() {
		if (rectTr == null) {
			rectTr = this.gameObject.GetComponent<RectTransform>();
		}
		
		inPos.x *= Screen.width;
		inPos.y *= Screen.height;
		
		outPos.x *= Screen.width;
		outPos.y *= Screen.height;
		
		// shakeDirection is scaled like the positions, so it is also given as a screen fraction.
		shakeDirection.x *= Screen.width;
		shakeDirection.y *= Screen.height;
	}
	
	void Start () {
		// 注册出场动画事件
		if (forTitleUI) {
			TitleControl.Events.register(EventName.ToAccessoryConfigBegin, slideOut);
		} else {
			TitleControl.Events.register(EventName.FromAccessoryConfigBegin, slideOut);
		}
		
		// 初始化滑动动画参数
		slideAnim = new ParamAnimation<Vector3>(inPos, outPos, slideTime, new LinearVector3Animator());
		shakeAnim = new ParamAnimation<Vector3>(Vector3.zero, Vector3.zero, 1f, new LinearVector3Animator());
	}
	
	void Update () {
		if (inMotion) {
			if (preSlideShaking) {
				rectTr.position = shakeAnim.progress(Time.deltaTime);
				if (shakeAnim.Completed) {
					preSlideShaking = false;
				}
			} else {
				rectTr.position = slideAnim.progress(Time.deltaTime);
				if (slideAnim.Completed) {
					inMotion = false;
					TitleControl.Events.trigger(EventName.GroupInPosition, this, this);
				}
			}
		}
	}
	
	#endregion
	
	#region Public
	
	public void slideOut(object sender, object args) {
		inMotion = true;
		slidingOut = true;
		preSlideShaking = true;
		
		// Float Random.Range includes both ends, so the shake lasts 0.01 to shakeTimeRange seconds
		// and its distance grows with that time; e.g. a direction of (0, 0.1) on a 1080-high
		// screen is 108 pixels, and 0.1 seconds gives 108 * 0.1 * 0.3 = 3.24 pixels.
		float shakeTime = UnityEngine.Random.Range(0.01f, shakeTimeRange);
		
		Vector3 shakePos = rectTr.position + shakeDirection * shakeTime * shakeCoeff;
		shakeAnim.reset(rectTr.position, shakePos, shakeTime);
		slideAnim.reset(shakePos, outPos, slideTime);
	}
	
	public void slideIn(object sender, object args) {
		inMotion = true;
		slidingOut = false;
		preSlideShaking = true;
		
		float shakeTime = UnityEngine.Random.Range(0.01f, shakeTimeRange);
		
		// Here the shake itself carries the group from its current position to near inPos within
		// the shake time, and the slide covers only the small offset into inPos.
		Vector3 shakePos = inPos + shakeDirection * shakeTime * shakeCoeff;
		shakeAnim.reset(rectTr.position, shakePos, shakeTime);
		slideAnim.reset(shakePos, inPos, slideTime);
	}
	
	#endregion
}
