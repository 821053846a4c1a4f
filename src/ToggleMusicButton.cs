/*
 * Music on/off toggle that reads its state from the title controller and issues the toggle command
 * when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class ToggleMusicButton : DratetixSlideToggleButton
{
	/// <summary>
	/// Re-reads MusicOn and repaints the sliders, so a parent can refresh the toggle after its
	/// state changes elsewhere.
	/// </summary>
	public override void initByParent()
	{
		isOn = _getOnState();
		if( isOn )
		{
			onSlider.color = normalColor;
			offSlider.color = Color.clear;
		}
		else
		{
			onSlider.color = Color.clear;
			offSlider.color = normalColor;
		}
	}

	protected override bool _getOnState()
	{
		return TitleControl.getInstance().MusicOn;
	}

	public void onClick()
	{
		TitleControl.getInstance().execute( Command.ToggleMusic );
		// Flips the local state without re-reading MusicOn; initByParent brings it back in line
		// with the controller.
		isOn = !isOn;
		if( isOn )
		{
			onSlider.color = normalColor;
			offSlider.color = Color.clear;
		}
		else
		{
			onSlider.color = Color.clear;
			offSlider.color = normalColor;
		}
	}
}
