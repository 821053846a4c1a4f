/*
 * Shows one credits page at a time by making the current image opaque and all others transparent.
 * The next and previous buttons are turned on and off so neither can step past either end.
 * OnEnable returns to the first page each time, so pages must not be empty.
 */
using UnityEngine;

public class CreditsDisplay : MonoBehaviour {
	public UnityEngine.UI.Image[] pages;
	public GameObject nextBtn;
	public GameObject prevBtn;
	
	protected int pageIdx;
	
	protected static Color displayColor = new Color(1f,1f,1f,1f);
	protected static Color clearColor = new Color(1f,1f,1f,0f);
	
	void OnEnable() {
		for(int i=0; i<pages.Length; ++i) {
			pages[i].color = clearColor;
		}
		pageIdx = 0;
		pages[pageIdx].color = displayColor;
		prevBtn.SetActive(false);
		nextBtn.SetActive(true);
	}
	
	public void nextPage() {
		pages[pageIdx].color = clearColor;
		++pageIdx;
		// Clamping to the last index hides the next button on the final page; e.g. with 3 pages,
		// stepping from index 1 gives 2 and hides it.
		if (pageIdx >= pages.Length - 1) {
			pageIdx = pages.Length - 1;
			nextBtn.SetActive(false);
		}
		pages[pageIdx].color = displayColor;
		prevBtn.SetActive(true);
	}
	
	public void prevPage() {
		pages[pageIdx].color = clearColor;
		--pageIdx;
		if (pageIdx <= 0) {
			pageIdx = 0;
			prevBtn.SetActive(false);
		}
		pages[pageIdx].color = displayColor;
		nextBtn.SetActive(true);
	}
}
