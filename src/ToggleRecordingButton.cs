/*
 * A settings slider for recording. Its start state is read from TitleControl. A click sends
 * ToggleRecording and flips the local state and the slider colours without re-reading
 * TitleControl.
 */
using UnityEngine;
using Dratetix;

public class ToggleRecordingButton : DratetixSlideToggleButton {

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
		return TitleControl.getInstance().RecordingOn;   
	}

	public void onClick() {
		TitleControl.getInstance().execute(Command.ToggleRecording, null); 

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
