/*
 * Shows one tip object at a time, starting at the first, and steps backward or forward with
 * wraparound on the PreviousTip and NextTip events.
 */
using Dratetix;
using UnityEngine;

public class TipSwitch : MonoBehaviour {
	public GameObject[] tipObjs;
	protected int currentTip;

	void Start() {
		TitleControl.Events.register(EventName.PreviousTip, previousTip);
		TitleControl.Events.register(EventName.NextTip, nextTip);

		currentTip = 0;
		tipObjs[currentTip].SetActive(true);
	}

	void previousTip(object sender, object args) {
		tipObjs[currentTip].SetActive(false);

		// Adding Length keeps the value non-negative: from 0 with 4 tips, (0+3)%4 = 3.
		currentTip = (currentTip + tipObjs.Length - 1) % tipObjs.Length;

		tipObjs[currentTip].SetActive(true);
	}

	void nextTip(object sender, object args) {
		tipObjs[currentTip].SetActive(false);

		currentTip = (currentTip + 1) % tipObjs.Length;

		tipObjs[currentTip].SetActive(true);
	}
}
