/*
 * A settings slider that switches the tutorial on or off. The first time it is switched on, it
 * also hides a highlight icon permanently through a PlayerPrefs flag.
 */
using UnityEngine;
using Dratetix;

public class ToggleTutorialButton : DratetixSlideToggleButton {

	public UnityEngine.UI.Image highlightIcon;
	
	public override void initByParent() {
		isOn = _getOnState();
		if(isOn) {
			onSlider.color = normalColor;
			offSlider.color = Color.clear;
		} else {
			onSlider.color = Color.clear;
			offSlider.color = normalColor;
		}
	}
	
	protected override bool _getOnState() {
		return TitleControl.getInstance().TutorialOn;
	}
	
	public void onClick() {
		// This runs only when turning the tutorial on, and only while the stored flag is 0.
		if(!isOn && PlayerPrefs.GetInt("hideToggleTutorialHighlight") == 0) {
			PlayerPrefs.SetInt("hideToggleTutorialHighlight", 1);
			highlightIcon.gameObject.SetActive(false);
		}

		// The command receives the new state, computed before isOn is flipped locally.
		TitleControl.getInstance().execute(Command.cmdToggleTutorial, !isOn);
		
		isOn = !isOn;
		if(isOn) {
			onSlider.color = normalColor;
			offSlider.color = Color.clear;
		} else {
			onSlider.color = Color.clear;
			offSlider.color = normalColor;
		}
	}
}
