/*
 * Coordinates the slide between the title UI and the accessory configuration UI by counting
 * GroupInPosition events. A begin event hides the selection buttons, starts the camera move and
 * enters MoveAway. Once as many groups as the outgoing array holds have reported, it slides in the
 * other array's groups and fades in that side's group. After the incoming array reports, it
 * returns to Idle, fires the matching end event and restores the buttons.
 */
using UnityEngine;
using Dratetix;

public enum AN_CameraCaptureType { 
	Thumbnail = 0 ,
	FullSizePhoto
}
public enum AN_LicenseRequestResult { 
	RESULT_LICENSED = 0,
	RESULT_RETRY = 1,
	RESULT_NOT_LICENSED = 2,
	ERROR_CHECK_IN_PROGRESS = 3,
	ERROR_INVALID_PACKAGE_NAME = 4,
	ERROR_INVALID_PUBLIC_KEY = 5,
	ERROR_MISSING_PERMISSION = 6,
	ERROR_NON_MATCHING_UID = 7,
	ERROR_NOT_MARKET_MANAGED = 8,
	ERROR_UNKNOWN = 9
}

public class TransitionControl : MonoBehaviour {
	protected enum TransitStage {
		Idle, MoveAway, CatSwitch, MoveIn
	}

	protected TransitStage stage;

	public GameObject selectionButtons;
	public AccessoryKitty accessoryKitty;
	public CameraTransition cameraTransition;
	public GroupSlider[] titleUIGroups;
	public GroupSlider[] accessoryUIGroups;
	public GroupFading startGroup;
	public GroupFading confirmGroup;
	/// <summary>
	/// Count of groups that have reported in the current phase; it is reset to zero at each begin
	/// and when MoveAway hands over to MoveIn.
	/// </summary>
	protected int readyGroupCount;
	/// <summary>
	/// Picks which array counts as outgoing and which as incoming.
	/// </summary>
	protected bool fromTitleToConfig = true;

	void Start () {
		TitleControl.Events.register(EventName.ToAccessoryConfigBegin, toAccessoryUI);
		TitleControl.Events.register(EventName.FromAccessoryConfigBegin, toTitleUI);
		TitleControl.Events.register(EventName.GroupInPosition, checkStage);
	}

	// routine to switch between interfaces

	private void toAccessoryUI(object sender, object args)
	{
		// prepare for slide
		selectionButtons.SetActive(false);
		// Only the trip into configuration drops the accessory kitty; the trip back resets it once
		// the title groups are in.
		accessoryKitty.drop();
		cameraTransition.switchToAccessory();
		stage = TransitionControl.TransitStage.MoveAway;
		readyGroupCount = 0;
		fromTitleToConfig = true;
	}
	private void toTitleUI(object sender, object args)
	{
		// prepare for slide
		selectionButtons.SetActive(false);
		cameraTransition.switchToTitle();
		stage = TransitionControl.TransitStage.MoveAway;
		readyGroupCount = 0;
		fromTitleToConfig = false;
	}

	private void checkStage(object sender, object args)
	{
		// Every report counts, whatever the stage. For example, with three title groups, the third
		// report during MoveAway starts the accessory slide-in.
		readyGroupCount++;
		if(fromTitleToConfig)
		{
			switch(stage)
			{
				case TransitStage.MoveAway:
					if(readyGroupCount >= titleUIGroups.Length)
					{
						readyGroupCount = 0;
						stage = TransitStage.MoveIn;
						for(int i = 0; i < accessoryUIGroups.Length; ++i)
						{
							accessoryUIGroups[i].slideIn(this, null);
						}
						confirmGroup.fadeIn(this, null);
					}
					break;
				case TransitStage.CatSwitch:

					break;
				case TransitStage.MoveIn:
					if(readyGroupCount >= accessoryUIGroups.Length)
					{
						// In the Idle stage, later reports still raise the counter but match no
						// case.
						stage = TransitStage.Idle;
						TitleControl.Events.trigger(EventName.ToAccessoryConfigEnd, this, null);
						selectionButtons.SetActive(true);
					}
					break;
			}
		}
		else
		{
			switch(stage)
			{
				case TransitStage.MoveAway:
					if(readyGroupCount >= accessoryUIGroups.Length)
					{
						readyGroupCount = 0;
						stage = TransitStage.MoveIn;
						for(int i = 0; i < titleUIGroups.Length; ++i)
						{
							titleUIGroups[i].slideIn(this, null);
						}
						startGroup.fadeIn(this, null);
					}
					break;
				case TransitStage.CatSwitch:

					break;
				case TransitStage.MoveIn:
					if(readyGroupCount >= titleUIGroups.Length)
					{
						stage = TransitStage.Idle;
						TitleControl.Events.trigger(EventName.FromAccessoryConfigEnd, this, null);
						selectionButtons.SetActive(true);
						accessoryKitty.reset();
					}
					break;
			}
		}
	}
}
