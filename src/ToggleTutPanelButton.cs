/*
 * A title-screen button that opens the tutorial panel and carries a one-time highlight icon. The
 * first click hides the highlight for good through a PlayerPrefs flag. A click sends
 * cmdToggleTutPnl. The panel itself is flipped in the onTutPnlToggled handler, which also
 * initialises the panel's child controls at setup.
 */
using UnityEngine;
using Dratetix;

public class ToggleTutPanelButton : GUIButton {
	
	public GameObject panelRef;
	public GUITexture highlightIcon;
	
	public GUIButton[] panelButtons;
	public DratetixSlideToggleButton[] panelSliders;
	
	protected override void _additionalInit() {
		AdjustUI.adjust(highlightIcon);

		Rect highlightInset = highlightIcon.pixelInset;
		// The icon is centred on the point a quarter of the way across and up the button. With a
		// button width of 200 and an icon width of 40, x is 30.
		highlightInset.x = inset.width * 0.25f - highlightInset.width * 0.5f;
		highlightInset.y = inset.height * 0.25f - highlightInset.height * 0.5f;
		highlightIcon.pixelInset = highlightInset;

		// A missing key reads as 0, so the highlight shows until the first click stores 1.
		if(PlayerPrefs.GetInt("hideTutorialButtonHighlight") == 1) {
			highlightIcon.gameObject.SetActive(false);
		}

		TitleControl.Events.register(EventName.onTutPnlToggled, onTutPnlToggle);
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
		if(PlayerPrefs.GetInt("hideTutorialButtonHighlight") == 0) {
			PlayerPrefs.SetInt("hideTutorialButtonHighlight", 1);
			highlightIcon.gameObject.SetActive(false);
		}

		TitleControl.getInstance().execute(Command.cmdToggleTutPnl, null);
	}
	
	private void onTutPnlToggle(object sender, object args) {	
		// Analytics and onTutPnlUpdated fire only when the panel opens.
		if(panelRef.active) {
			panelRef.active = false;
		} else {
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Title", "tutorialPane");
			panelRef.active = true;
			TitleControl.Events.trigger(EventName.onTutPnlUpdated, this, null);
		}
	}
}
