/*
 * Handles the in-game buttons and dialogs: each handler plays the click sound when enabled, sends
 * analytics where shown, and forwards the action to the main logic as a command or an event.
 * Network-dependent actions check HasConnection first and show the cannot-purchase dialog when
 * offline. It also ties the insufficient-card dialog to the countdown: confirming it sets a flag
 * and opens the sardine panel through CountdownGroup, and the next toggleSardinePanel call resumes
 * the countdown. Menu and restart go through the ad flow when ads should be shown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Dratetix {
	public sealed class GameUIListener : MonoBehaviour {
		public AudioSource clickSfx;
		
		public TextReplacerCN replacer;
		public ImageReplacerCN imgReplacer;
		
		public Text pathText;
		
		public CountdownGroup timer;
		public SardinePanelGroup sardinePanel;
		
		public GameObject sardinePanelObj;
		public GameObject lowerGroupObj;
		
		public ConfirmDialog noSardineDlg;
		public ConfirmDialog cantPurchaseDlg;
		
		public Button unityAdsBtn;
		public Button removeAdsBtn;
		
		public int titleSceneIdx;
		
		/// <summary>
		/// Dialog ids come in through the buttons' int argument; id 0 is the one CountdownGroup
		/// also treats as the insufficient-card dialog.
		/// </summary>
		const int INSUFFICIENT_SARDINE_DLG_ID = 0;
		const int REWARD_SARDINE_DLG_ID = 1;
		
		/// <summary>
		/// Set when the insufficient-card dialog is confirmed and consumed by the next
		/// toggleSardinePanel, which restarts the countdown once.
		/// </summary>
		bool _needResumeContinue;
		bool _toggleIn;
		
		bool _useSfx = true;
		
		#region 公共方法
		
		void Start() {
			// Text replacement runs only for the Chinese version; the image replacer is optional
			// and skipped when not assigned.
			if (MainLogic.getInstance().ChineseVersion) {
				replacer.replaceText(replacer.path);
				if (imgReplacer != null) {
					imgReplacer.replaceImage();
				}
			}
			
			
			// PlayerPrefs.GetInt returns 0 for a missing key, so sound effects stay off until
			// UseSfx is stored as 1, overriding the field's true default.
			_useSfx = PlayerPrefs.GetInt("UseSfx") == 1;
			
			pathText.text = Application.temporaryCachePath + "\n" + Application.persistentDataPath;
			
			// The texture is sized once to the screen at start, matching the full-screen
			// ReadPixels in _captureScreenshot.
			_scrnshot = new Texture2D(Screen.width, Screen.height);
			
			MainLogic.Events.register(EventName.onSardinePnlToggled, _onSardinePnlToggle);
		}
		
		void _onSardinePnlToggle(object sender, object args) {
			// Reached through the onSardinePnlToggled event; unlike toggleSardinePanel it does not
			// resume the countdown or raise ToggleControlForPurchase.
			sardinePanelObj.SetActive(!sardinePanelObj.activeSelf);
		}
		
		/// <summary>
		/// 仅播放点击音效
		/// </summary>
		public void dummyClickHandler() {
			if (_useSfx) {
				// Stopping before playing restarts the sound when clicks come faster than the clip
				// length.
				clickSfx.Stop();
				clickSfx.Play();
			}
		}
		
		/// <summary>
		/// 分享
		/// </summary>
		public void buttonShareClicked() {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			MainLogic.getInstance().execute(Command.PlayVideo);
		}
		
		/// <summary>
		/// 查看记录
		/// </summary>
		public void buttonLeaderboardClicked() {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			if (MainLogic.getInstance().HasConnection) {
				PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent(
					"UI", "InGame", "leaderboard");
				MainLogic.getInstance().execute(Command.ShowLeaderboard);
			} else {
				cantPurchaseDlg.doModal();
			}
		}
		
		/// <summary>
		/// 返回首页
		/// </summary>
		public void buttonMenuClicked() {
			
			// When ads should show, this path plays no click sound and sends no BackToTitle here;
			// it raises PreShowAds and calls ShowAds only if CanShowAds.
			if (MainLogic.getInstance().ShouldShowAds) {
				MainLogic.Events.trigger(EventName.PreShowAds, this);
				if (MainLogic.getInstance().CanShowAds) {
					MainLogic.getInstance().execute(Command.ShowAds, false);
				}
			} else {
				if (_useSfx) {
					clickSfx.Stop();
					clickSfx.Play();
				}
				
				MainLogic.getInstance().execute(Command.BackToTitle, titleSceneIdx);
			}
		}
		
		/// <summary>
		/// 取消继续（倒数界面）
		/// </summary>
		public void buttonCancelClicked() {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Countdown", "DirectCancel");
			PersistentSingleton<LibringController>.Instance.sendEvent(
				"countdown_canceled",
				"CountdownCanceled",
				"CountdownUI"
			);
			
			// Skipping moves the countdown panel out without spending a card.
			timer.skip();
		}
		
		/// <summary>
		/// 重新开始（Game over界面）
		/// </summary>
		public void buttonRestartClicked() {
			if (MainLogic.getInstance().ShouldShowAds) {
				MainLogic.Events.trigger(EventName.PreShowAds, this);
				if (MainLogic.getInstance().CanShowAds) {
					MainLogic.getInstance().execute(Command.ShowAds, false);
				}
			} else {
				if (_useSfx) {
					clickSfx.Stop();
					clickSfx.Play();
				}
				
				MainLogic.getInstance().execute(Command.RestartGame);
			}
		}
		
		/// <summary>
		/// 观看UnityAds取得续命牌
		/// </summary>
		public void onShowUnityAds() {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			if (MainLogic.getInstance().HasConnection) {
				PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent(
					"UI", "InGame", "UnityAdsClicked");
				PersistentSingleton<LibringController>.Instance.sendEvent(
					"unity_ads_clicked",
					"UnityAdsClicked",
					"GameOverUI"
				);
				// The ads button is hidden before the ad command so it cannot be pressed again.
				unityAdsBtn.gameObject.SetActive(false);
				MainLogic.getInstance().execute(Command.ShowAds, true);
			} else {
				cantPurchaseDlg.doModal();
			}
		}
		
		// 截屏测试
		public Texture2D _scrnshot;
		
		public void onCaptureTest() {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			// The capture runs as a coroutine so the pixels are read after the frame has rendered.
			StartCoroutine(_captureScreenshot());
		}

		/// <summary>
		/// 继续按钮触发（游戏结束界面）
		/// </summary>
		public void buttonContinueClicked() {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
		}
		
		/// <summary>
		/// 霄汉牌抽屉 toggle
		/// </summary>
		public void toggleSardinePanel() {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			// Resumes the paused countdown only on the first toggle after the insufficient-card
			// dialog was confirmed.
			if (_needResumeContinue) {
				_needResumeContinue = false;
				timer.countDown(null, null);
			}
			sardinePanelObj.SetActive(!sardinePanelObj.activeSelf);
			
			MainLogic.Events.trigger(EventName.ToggleControlForPurchase);
		}
		
		/// <summary>
		/// 询问购买霄汉牌
		/// </summary>
		public void purchaseSardine() {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			if (MainLogic.getInstance().HasConnection) {
				MainLogic.getInstance().execute(Command.PurchaseSardine, sardinePanel.tierToPurchase);
			} else {
				cantPurchaseDlg.doModal();
			}
		}
		
		/// <summary>
		/// 广告去除
		/// </summary>
		public void onPurchaseAdsRemoval() {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			if (MainLogic.getInstance().HasConnection) {
				PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent(
					"Purchase", "AdsRemoval", "GameOverMenu");
				// Disabled before the purchase command so this button cannot start the purchase
				// twice.
				removeAdsBtn.interactable = false;
				MainLogic.getInstance().execute(Command.PurchaseAdsRemoval);
			} else {
				cantPurchaseDlg.doModal();
			}
		}
		
		/// <summary>
		/// 取消确认对话框
		/// </summary>
		public void onCancelDialog(int dlgId) {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			if (dlgId == INSUFFICIENT_SARDINE_DLG_ID) {
				PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Countdown", "NoSardineCancel");
				PersistentSingleton<LibringController>.Instance.sendEvent(
					"sardine_btn_canceled",
					"SardineBtnCanceled",
					"CountdownUI"
				);
			}
			// CountdownGroup moves its panel out on this event when dlgId is 0.
			MainLogic.Events.trigger(EventName.ConfirmDialogCancel, null, dlgId);
		}
		
		/// <summary>
		/// 确认对话框
		/// </summary>
		public void onConfirmDialog(int dlgId) {
			if (_useSfx) {
				clickSfx.Stop();
				clickSfx.Play();
			}
			
			if (dlgId == INSUFFICIENT_SARDINE_DLG_ID) {
				// Both branches raise ConfirmDialogOK with the id; only the insufficient-card
				// dialog also arms _needResumeContinue and sends analytics.
				_needResumeContinue = true;
				PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Countdown", "NoSardinePurchase");
				PersistentSingleton<LibringController>.Instance.sendEvent(
					"sardine_btn_confirmed",
					"SardineBtnConfirmed",
					"CountdownUI"
				);
				MainLogic.Events.trigger(EventName.ConfirmDialogOK, null, dlgId);
			} else {
				MainLogic.Events.trigger(EventName.ConfirmDialogOK, null, dlgId);
			}
		}
		
		/// <summary>
		/// 确认对话框的第二选项
		/// </summary>
		/// <param name="dlgId">Dlg identifier.</param>
		public void onConfirmDialogMiddle(int dlgId) {
			// Unlike the other handlers this plays no click sound; it hides the insufficient-card
			// dialog and asks the main logic for an ad to continue.
			if (MainLogic.getInstance().HasConnection) {
				PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent(
					"UI", "Countdown", "WatchAds");
				PersistentSingleton<LibringController>.Instance.sendEvent(
					"unity_ads_clicked",
					"UnityAdsClicked",
					"CountdownUI"
				);
				noSardineDlg.hide();
				MainLogic.getInstance().execute(Command.ShowUnityAdsForContinue);
			} else {
				cantPurchaseDlg.doModal();
			}
		}
		
		#endregion
		
		System.Collections.IEnumerator _captureScreenshot() {
			// Waiting for the end of the frame lets ReadPixels copy the finished frame; Apply then
			// uploads the pixels before the texture is shared.
			yield return new WaitForEndOfFrame();
			_scrnshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			_scrnshot.Apply();
			IOSSocialManager.instance.ShareMedia("hello", _scrnshot);
		}
	}
}
