/*
 * A settings slider for sound. Its start state is read from TitleControl.SoundOn. A click sends
 * ToggleSound and then flips the local state and the slider colours itself.
 */
using UnityEngine;
using Dratetix;

public class ToggleSoundButton : DratetixSlideToggleButton {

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
		return TitleControl.getInstance().SoundOn;
	}

	public void onClick() {
		TitleControl.getInstance().execute(Command.ToggleSound, null); 
				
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
