/*
 * A title-screen button that opens and closes the settings panel and sets up the panel's child
 * buttons and sliders. A click toggles the panel directly. The same toggle also runs on
 * onSettingsPnlToggled from the title bus.
 */
using UnityEngine;
using Dratetix;

public class ToggleSettingsPanelButton : GUIButton {
	
	public GameObject panelRef;
	
	public GUIButton[] panelButtons;
	public DratetixSlideToggleButton[] panelSliders;

	protected bool showingPanel;

	/// <summary>
	/// This expects TitleControl.Events to already exist.
	/// </summary>
	protected override void _additionalInit() {
		TitleControl.Events.register(EventName.onSettingsPnlToggled, onSettingsPnlToggle);
		if(panelButtons != null) {
			foreach(GUIButton b in panelButtons) {
				b.initByParent();	
			}
		}
		if(panelSliders != null) {
			foreach(DratetixSlideToggleButton b in panelSliders) {
				b.initByParent();	
			}
		}
	}

	protected override void _clickHandler() {
		onSettingsPnlToggle(null, null);
	}

	private void onSettingsPnlToggle(object sender, object args) {	
		if(showingPanel) {
			panelRef.SetActive(false);
			showingPanel = false;
		} else {
			// An analytics event is sent only when the panel opens.
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Title", "settingPane");
			panelRef.SetActive(true);
			showingPanel = true;	
		}
	}

}
