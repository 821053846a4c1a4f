/*
 * A button that opens and closes a sardine panel. A click only fires onSardinePnlToggled, on the
 * title bus if there is one and otherwise on MainLogic's bus. The panel is flipped in the handler,
 * which forTitle registers on exactly one of the two buses. The frame and icon are tinted while
 * pressed.
 */
using UnityEngine;
using Dratetix;

public class ToggleSardinePanelButton : GUIButton {

	public GameObject panelRef;
	
	public GUITexture frameImage;
	public GUITexture iconImage;

	public bool forTitle = true;

	public Color upColor;
	public Color downColor;

	protected bool showingPanel;

	public void resize(Rect frameInset, Rect countInset) {
		Rect inset = guiTexture.pixelInset;
		// The width spans from the frame's left edge to the counter's right edge. A frame at x 10
		// with a counter at x 50 and width 40 gives 80.
		inset.width = countInset.x + countInset.width - frameInset.x;
		guiTexture.pixelInset = inset;
	}
	
	protected override void _additionalInit() {		
		if(forTitle) {
			if(TitleControl.Events != null) {
				TitleControl.Events.register(EventName.onSardinePnlToggled, onSardinePnlToggle);
			}
		} else {
			if(MainLogic.Events != null) {
				MainLogic.Events.register(EventName.onSardinePnlToggled, onSardinePnlToggle);
			}
		}
	}

	protected override void _clickHandler() {
		if(TitleControl.Events != null) {
			TitleControl.Events.trigger(EventName.onSardinePnlToggled, null, null);
		} else {
			if(MainLogic.Events != null) {
				MainLogic.Events.trigger(EventName.onSardinePnlToggled, null, null);
			}
		}
	}
	
	protected override void _mouseDownEffect() {
		frameImage.color = downColor;
		iconImage.color = downColor;
	}
	
	protected override void _mouseUpEffect() {
		frameImage.color = upColor;
		iconImage.color = upColor;
	}

	private void onSardinePnlToggle(object sender, object args) {
		// With no panel assigned, the event is ignored and showingPanel does not change.
		if(panelRef == null) {
			return;
		}
		
		if(showingPanel) {
			panelRef.SetActive(false);
			showingPanel = false;
		} else {
			panelRef.SetActive(true);
			showingPanel = true;	
		}
	}
}
