/*
 * Cycles a loading prompt through promptTexts every updateTime seconds and, while useTimeout is
 * set, raises LoadingTimeout once after timeout seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class InitMaskPrompt : MonoBehaviour {
	#region Instance variables

	public Text prompt;
	public string[] promptTexts;
	public float updateTime = 1f;
	public float timeout = 2f;
	
	protected int promptIdx;

	protected bool loading = true;
	
	private float ticks = 0f;
	private float timeoutTicks = 0f;
	public bool useTimeout = true;
	
	#endregion

	#region Unity lifecycle

	void Update () {
		ticks += Time.deltaTime;
		if (ticks >= updateTime) {
			// Subtracting keeps the leftover time; because promptIdx starts at 0, the first text
			// shown is promptTexts[1 % Length].
			ticks -= updateTime;
			promptIdx = (promptIdx + 1) % promptTexts.Length;
			prompt.text = promptTexts[promptIdx];
		}
		
		if (useTimeout) {
			timeoutTicks += Time.deltaTime;
			if (timeoutTicks >= timeout) {
				useTimeout = false;
				if (TitleControl.Events != null) {
					TitleControl.Events.trigger(EventName.LoadingTimeout, this);
				}
			}
		}
	}
	
	#endregion
	
	public void onRetrieveProduct() {
	}
}
