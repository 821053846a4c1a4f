/*
 * Receives the title screen's UI callbacks. Each one plays a click, select or start sound unless
 * sound effects are off, then toggles a panel, shows a dialog, sends an analytics event or
 * forwards a Command to the TitleControl singleton. Actions that need the network check
 * TitleControl.HasConnection first and show cantPurchaseDlg when offline. Some command calls are
 * made only when TitleControl.Events is not null. Start reads the UseSfx preference and subscribes
 * to the sound and sardine panel events, so _useSfx and the panel stay in step with other senders.
 * onStart disables the start button and runs the fadeout coroutine, which darkens fadeoutMask and
 * then loads the session scene.
 */
using UnityEngine;
using System.Collections;
using Dratetix;
using UnityEngine.UI;

namespace Dratetix
{
public sealed class TitleUIListener : MonoBehaviour {

	public AudioSource clickSfx;
	public AudioSource selectSfx;
	public AudioSource startSfx;

	public TextReplacerCN replacer;
	public ImageReplacerCN imgReplacer;

	public SardinePanelGroup sardinePanel;
	public CreditsDisplay credits;
	public ConfirmDialog noSardineDlg;
	public ConfirmDialog cantPurchaseDlg;
	public ConfirmDialog quitConfirmDlg;

	public GameObject sardinePanelObj;
	public GameObject settingPanelObj;
	public GameObject tipsPanelObj;
	public GameObject creditPanelObj;

	public GameObject tipsHighlightObj;
	public GameObject tutorHighlightObj;
	public GameObject hatHighlightObj;

	public Image fadeoutMask;
	public Button startBtn;
	/// <summary>
	/// Seconds the mask takes to go from clear to black; it is also the divisor that turns elapsed
	/// time into the lerp fraction.
	/// </summary>
	public float fadeoutTime = 0.5f;

	/// <summary>
	/// Build index handed to Application.LoadLevel once the fade finishes.
	/// </summary>
	public int sessionSceneIdx = 1;
	/// <summary>
	/// Sent as the argument of Command.PurchaseAccessory.
	/// </summary>
	public int accessoryId;

	/// <summary>
	/// Each entry is initialised in Start through initByParent.
	/// </summary>
	public DratetixSlideToggleButton[] toggles;

	/// <summary>
	/// Elapsed fade time; onStart resets it to zero and the fadeout coroutine advances it.
	/// </summary>
	private float _ticks;
	/// <summary>
	/// True until Start reads the stored preference; after that only the SoundToggled event changes
	/// it.
	/// </summary>
	private bool _useSfx = true;

	public void dummyClickHandler()
	{
		if(_useSfx)
		{
			// Stopping before Play makes every press start the clip over.
			clickSfx.Stop();
			clickSfx.Play();
		}
	}

	public void toggleCreditPanel()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		creditPanelObj.SetActive(!creditPanelObj.activeSelf);
	}

	public void toggleSardinePanel()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		// The no-sardine dialog is hidden only when the panel is about to open; closing the panel
		// leaves the dialog as it is.
		if(!sardinePanelObj.activeSelf)
		{
			noSardineDlg.hide();
		}
		sardinePanelObj.SetActive(!sardinePanelObj.activeSelf);
	}

	public void toggleSettingPanel()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		if(settingPanelObj.activeSelf)
		{
			settingPanelObj.SetActive(false);
		}
		else
		{
			// The analytics event is sent only when the panel opens, not when it closes.
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Title", "settingPane");
			settingPanelObj.SetActive(true);
		}
	}

	public void toggleTipsPanel()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		if(tipsPanelObj.activeSelf)
		{
			tipsPanelObj.SetActive(false);
		}
		else
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so the first opening stores 1 and
			// hides the highlight; Awake honours the stored flag on later loads.
			if(PlayerPrefs.GetInt("hideToggleTutorialHighlight") == 0)
			{
				PlayerPrefs.SetInt("hideToggleTutorialHighlight", 1);
				tipsHighlightObj.SetActive(false);
			}
			tipsPanelObj.SetActive(true);
		}
	}

	public void onQuitGame()
	{
		// Plays no sound; it only shows the quit dialog modally.
		quitConfirmDlg.doModal();
	}

	public void purchaseSardine()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		if(TitleControl.getInstance().HasConnection)
		{
			if(TitleControl.Events != null)
			{
				// The tier currently chosen on the sardine panel travels as the command argument.
				TitleControl.getInstance().execute(Command.PurchaseSardine, sardinePanel.tierToPurchase);
			}
		}
		else
		{
			cantPurchaseDlg.doModal();
		}
	}

	public void onNextKitty()
	{
		if(_useSfx)
		{
			selectSfx.Stop();
			selectSfx.Play();
		}
		if(TitleControl.Events != null)
		{
			TitleControl.getInstance().execute(Command.NextKitty, null);
		}
	}

	public void onPrevKitty()
	{
		if(_useSfx)
		{
			selectSfx.Stop();
			selectSfx.Play();
		}
		if(TitleControl.Events != null)
		{
			TitleControl.getInstance().execute(Command.PrevKitty, null);
		}
	}

	public void onEveryplay()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		if(TitleControl.getInstance().HasConnection)
		{
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Title", "everyPlay");
			Everyplay.Show();
		}
		else
		{
			cantPurchaseDlg.doModal();
		}
	}

	public void onShowLeaderboard()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		if(TitleControl.getInstance().HasConnection)
		{
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Title", "leaderboard");
			if(TitleControl.Events != null)
			{
				TitleControl.getInstance().execute(Command.ShowLeaderboard, null);
			}
		}
		else
		{
			cantPurchaseDlg.doModal();
		}
	}

	public void onShowAchievement()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		if(TitleControl.getInstance().HasConnection)
		{
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Title", "achievement");
			if(TitleControl.Events != null)
			{
				TitleControl.getInstance().execute(Command.ShowAchievement, null);
			}
		}
		else
		{
			cantPurchaseDlg.doModal();
		}
	}

	public void onStart()
	{
		if(_useSfx)
		{
			startSfx.Stop();
			startSfx.Play();
		}
		_ticks = 0.0f;
		// Disabling the button keeps it from being pressed again during the fade.
		startBtn.interactable = false;
		fadeoutMask.gameObject.SetActive(true);
		StartCoroutine(fadeout());
	}

	public void onConfigAccessory()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		// The accessory highlight works like the tips highlight: on the first use the flag is
		// stored and the highlight is hidden.
		if(PlayerPrefs.GetInt("hideConfigAccessoryHighlight") == 0)
		{
			PlayerPrefs.SetInt("hideConfigAccessoryHighlight", 1);
			hatHighlightObj.SetActive(false);
		}
		PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Title", "configAccessory");
		if(TitleControl.Events != null)
		{
			TitleControl.getInstance().execute(Command.TransitToAccessoryConfig, null);
		}
	}

	public void onPurchaseKitty()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		if(TitleControl.getInstance().HasConnection)
		{
			if(TitleControl.Events != null)
			{
				TitleControl.getInstance().execute(Command.PurchaseKitty, null);
			}
		}
		else
		{
			cantPurchaseDlg.doModal();
		}
	}

	public void onConfirmAccessory()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		TitleControl.getInstance().execute(Command.TransitFromAccessoryConfig, null);
	}

	public void onCancelAccessory()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		TitleControl.getInstance().execute(Command.CancelFromAccessoryConfig, null);
	}

	public void onPurchaseAccessory()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		if(TitleControl.getInstance().HasConnection)
		{
			// Passes the accessoryId set on this component as the item to buy.
			TitleControl.getInstance().execute(Command.PurchaseAccessory, accessoryId);
		}
		else
		{
			cantPurchaseDlg.doModal();
		}
	}

	public void onCancelDialog(int dlgId)
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		// dlgId travels as the event args so listeners can tell which dialog was cancelled.
		TitleControl.Events.trigger(EventName.ConfirmDialogCancel, null, dlgId);
	}
	public void onConfirmDialog(int dlgId)
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		TitleControl.Events.trigger(EventName.ConfirmDialogOK, null, dlgId);
	}

	public void onPurchaseAdsRemoval()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		if(TitleControl.getInstance().HasConnection)
		{
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Purchase", "AdsRemoval", "Setting");
			TitleControl.getInstance().execute(Command.PurchaseAdsRemoval, null);
		}
		else
		{
			cantPurchaseDlg.doModal();
		}
	}

	public void onRestorePurchase()
	{
		// Here the click plays only after the command is sent and only when online; when offline,
		// the dialog appears without a click.
		if(TitleControl.getInstance().HasConnection)
		{
			TitleControl.getInstance().execute(Command.RestorePurchase, null);
			if(_useSfx)
			{
				clickSfx.Stop();
				clickSfx.Play();
			}
		}
		else
		{
			cantPurchaseDlg.doModal();
		}
	}

	public void onNextTip()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Title", "turnTipPage");
		TitleControl.Events.trigger(EventName.NextTip, null, null);
	}
	public void onPrevTip()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Title", "turnTipPage");
		TitleControl.Events.trigger(EventName.PreviousTip, null, null);
	}

	public void onOpenURL(string url)
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		// When offline, nothing happens after the click sound: no dialog is shown.
		if(TitleControl.getInstance().HasConnection)
		{
			Application.OpenURL(url);
		}
	}

	public void onNextCredit()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		credits.nextPage();
	}
	public void onPrevCredit()
	{
		if(_useSfx)
		{
			clickSfx.Stop();
			clickSfx.Play();
		}
		credits.prevPage();
	}

	public void onReloadScene()
	{
		// Plays no sound before requesting the reload.
		TitleControl.getInstance().execute(Command.ReloadGame, null);
	}

	/// <summary>
	/// Hides the highlights whose flags are already stored; tutorHighlightObj is keyed to the same
	/// tips flag as tipsHighlightObj.
	/// </summary>
	void Awake()
	{
		if(PlayerPrefs.GetInt("hideToggleTutorialHighlight") == 1)
		{
			tipsHighlightObj.SetActive(false);
		}
		if(PlayerPrefs.GetInt("hideConfigAccessoryHighlight") == 1)
		{
			hatHighlightObj.SetActive(false);
		}
		if(PlayerPrefs.GetInt("hideToggleTutorialHighlight") == 1)
		{
			tutorHighlightObj.SetActive(false);
		}
	}

	void Start()
	{
		// When the Chinese version is active, text from replacer.path and the replacement images
		// are applied before the toggles initialise.
		if(TitleControl.getInstance().ChineseVersion)
		{
			replacer.replaceText(replacer.path);
			imgReplacer.replaceImage();
		}

		for (int i = 0; i < toggles.Length; ++i) {
			toggles[i].initByParent();
		}

		// The flag must equal 1 exactly; a missing key reads as 0, so sound stays off until the
		// preference has been stored as 1.
		_useSfx = PlayerPrefs.GetInt("UseSfx") == 1;
		TitleControl.Events.register(EventName.onSardinePnlToggled, _onSardinePnlToggle);
		TitleControl.Events.register(EventName.SoundToggled, _onSfxToggled);
	}

	void _onSardinePnlToggle(object sender, object args)
	{
		// Flips the panel without a sound and without hiding the no-sardine dialog, unlike
		// toggleSardinePanel.
		sardinePanelObj.SetActive(
			!sardinePanelObj.activeSelf
		);
	}
	void _onSfxToggled(object sender, object args)
	{
		// The event args must be a boxed bool; any other type makes the cast throw.
		_useSfx = (bool)args;
	}

	/// <summary>
	/// Each frame adds deltaTime and lerps the mask colour. With fadeoutTime 0.5 and 0.1 s frames,
	/// _ticks runs 0.1, 0.2 … 0.5, so the mask is 20%, 40% … 100% black. The loop exits once _ticks
	/// is at least 0.5.
	/// </summary>
	IEnumerator fadeout()
	{
		while(_ticks < fadeoutTime)
		{
			_ticks += Time.deltaTime;
			fadeoutMask.color = Color.Lerp(Color.clear, Color.black, _ticks/fadeoutTime);
			yield return null;
		}
		// SceneSwitch fires before LoadLevel, so listeners run while the title scene is still
		// loaded.
		TitleControl.Events.trigger(EventName.SceneSwitch, null, null);
		Application.LoadLevel(sessionSceneIdx);
	}
}
}
