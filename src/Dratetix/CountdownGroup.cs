/*
 * Runs the continue-countdown panel as a state machine driven from Update: it slides in from below
 * the screen, settles with a short shake, drains a timer bar, then shakes and slides back out.
 * Main-logic events start the move-in and reset the panel, and confirm-dialog events react to the
 * insufficient-card dialog. Spending a card holds the panel in Spending until usageSpent is
 * called, after which the move-out resurrects the game instead of raising the countdown-end event.
 * Paused and Spending have no Update branch, so the panel and the bar stay frozen in them.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

namespace Dratetix {
	public sealed class CountdownGroup : MonoBehaviour {
		// 倒数状态
		public enum State {
			Idle,
			MovingIn,
			MovingOut,
			CountingDown,
			Paused, // 续命牌不足时暂时停止倒数
			Spending, // 使用续命牌时等待动画完成
		}
		
		// 组件
		public RectTransform rectTr;
		public Image costIcon;
		public Text costText;
		public Text FreeText;
		public Image barFill;
		public Button continueBtn;
		public ContinueIndicator[] indicators;
		public ConfirmDialog noSardineDlg;
		public GameObject skipBtnObj;
		
		// 参数（留出动态初始化的余地）
		public float moveInTime = 0.3f;
		public float moveOutTime = 0.3f;
		public float shakeTime = 0.15f;
		public float countDownTime = 4f;
		public Vector3 moveInStart;
		public Vector3 displayPos;
		public Vector3 shakeOffset;
		
		// 缓存
		private Vector3 barScale = Vector3.one;
		
		// 动画参数
		private bool initialized = false;
		/// <summary>
		/// Runs from 1 to 0 over countDownTime and drives the bar's x scale; e.g. with 4 seconds
		/// and a linear animator the bar is at half width after 2 seconds.
		/// </summary>
		private ParamAnimation<float> timerAnim;
		private ParamAnimation<Vector3> slideAnim;
		private ParamAnimation<Vector3> shakeAnim;
		
		// 状态
		public State state;
		/// <summary>
		/// Set only by usageSpent and read when the move-out ends; it is cleared there so a later
		/// skip or timeout does not also resurrect.
		/// </summary>
		private bool moveOutForContinue;
		/// <summary>
		/// Within MovingIn and MovingOut this says which of the two animations is playing: on entry
		/// the slide runs before the shake, on exit the shake runs before the slide.
		/// </summary>
		private bool shaking;
		
		#region 公共方法
		
		/// <summary>
		/// 跳过倒数
		/// </summary>
		public void skip() {
			moveOut(null, null);
		}
		
		/// <summary>
		/// 为继续游戏尝试使用某个续命牌
		/// </summary>
		public void spendUsage(int idx) {
			// Requires the pool to cover the current continue cost; both buttons are disabled
			// before consuming so no second spend or skip can start while the card animation
			// plays.
			if (PersistentSingleton<SardinePool>.Instance.Count >= MainLogic.getInstance().getContinueCost()) {
				// 牌数充足
				skipBtnObj.SetActive(false);
				continueBtn.interactable = false;
				
				MainLogic.getInstance().execute(Command.ConsumeSardine, MainLogic.getInstance().getContinueCost());
				indicators[MainLogic.getInstance().getContinueIndex()].spend();
				
				state = State.Spending;
				
			} else {
				// Paused stops the countdown until the dialog's choice either moves the panel out
				// or, through the sardine panel, restarts it.
				state = State.Paused;
				noSardineDlg.doModal();
			}
		}
		
		/// <summary>
		/// 强制消耗一个续命牌（从备胎池消耗的时候）
		/// </summary>
		public void forceSpend() {
			indicators[MainLogic.getInstance().getContinueIndex()].spend();
		}
		
		/// <summary>
		/// 续命牌消耗（动画）完成
		/// 退场，并恢复游戏
		/// </summary>
		public void usageSpent() {
			moveOutForContinue = true;
			moveOut(null, null);
		}
		
		#endregion
		#region 动画接口
		
		/// 由于动态元素（霄汉牌图标禁止显示、界面抖动）无法设置动画参数，只能交由脚本在update里面迭代
		
		void Start() {
			initialize();
			
			// Registration is skipped when the event hub does not exist yet, but reset still runs
			// so the panel starts off screen and idle.
			if (MainLogic.Events != null) {
				MainLogic.Events.register(EventName.ContinueDlgMoveInBegin, moveIn);
				MainLogic.Events.register(EventName.ResetEnd, reset);
				MainLogic.Events.register(EventName.ConfirmDialogOK, onConfirmDialogOk);
				MainLogic.Events.register(EventName.ConfirmDialogCancel, onConfirmDialogCancel);
			}
			
			reset(null, null);
		}
		
		void Update() {
			switch (state) {
			
			case State.MovingIn:
				if (!shaking) {
					rectTr.localPosition = slideAnim.progress(Time.deltaTime);
					if (slideAnim.Completed) {
						shaking = true;
					}
				} else {
					rectTr.localPosition = shakeAnim.progress(Time.deltaTime);
					if (shakeAnim.Completed) {
						shaking = false;
						// The countdown and the skip button start only after the settle shake
						// ends, so the player cannot skip during the entry.
						countDown(null, null);
						skipBtnObj.SetActive(true);
					}
				}
				break;
				
			case State.MovingOut:
				
				if (!shaking) {
					rectTr.localPosition = slideAnim.progress(Time.deltaTime);
					if (slideAnim.Completed) {
						// 动画完成
						continueBtn.interactable = true;
						if (moveOutForContinue) {
							moveOutForContinue = false;
							MainLogic.getInstance().execute(Command.ResurrectGame);
						} else {
							MainLogic.Events.trigger(EventName.ResurrectCountDownEnd, this);
						}
						// Idle ends Update processing until moveIn starts the next cycle.
						state = State.Idle;
					}
				} else {
					rectTr.localPosition = shakeAnim.progress(Time.deltaTime);
					if (shakeAnim.Completed) {
						shaking = false;
					}
				}
				break;
				
			case State.CountingDown:
				barScale.x = timerAnim.progress(Time.deltaTime);
				barFill.rectTransform.localScale = barScale;
				if (timerAnim.Completed) {
					moveOut(null, null);
				}
				break;
				
			}
		}
		
		#endregion
		
		//////////////////////////////////////////////////////////////
		#region 事件处理
		
		void initialize() {
			if (!initialized) {
				// 初始化位置
				rectTr = this.gameObject.GetComponent<RectTransform>();
				// Puts the start position one and a half screen heights below, e.g. -1620 on a
				// 1080-pixel screen, so the panel begins off screen.
				moveInStart.y = -Screen.height * 1.5f;
				// The shake offset is 5% of the panel height, e.g. 20 for a 400-high panel.
				shakeOffset.y = rectTr.rect.height * 0.05f;
				
				// 初始化动画元素
				barFill.rectTransform.localScale = Vector3.one;
				for(int i = 0; i < indicators.Length; ++i) {
					indicators[i].initialize();
				}
				
				// 初始化动画参数
				timerAnim = new ParamAnimation<float>(1f, 0f, countDownTime, new LinearFloatAnimator());
				// moveIn and moveOut reset the slide and shake endpoints and durations every time,
				// so only the animators chosen here carry over.
				slideAnim = new ParamAnimation<Vector3>(moveInStart, displayPos, moveInTime, new LinearVector3Animator());
				shakeAnim = new ParamAnimation<Vector3>(Vector3.zero, Vector3.one, shakeTime, new LinearVector3Animator());
				state = State.Idle;
			
				initialized = true;
			}
		}
		
		/// <summary>
		/// 由主命令类触发动画初始化
		/// 动画初始化应该在内容初始化完成之后
		/// </summary>
		public void moveIn(object sender, object args) {
			barFill.rectTransform.localScale = Vector3.one;
			// A cost of zero shows the free label instead of the cost text and icon; the cost text
			// is still written in both cases.
			int cost = MainLogic.getInstance().getContinueCost();
			
			// 判断是否免费
			if (cost == 0) {
				FreeText.gameObject.SetActive(true);
				costText.gameObject.SetActive(false);
				costIcon.gameObject.SetActive(false);
			} else {
				FreeText.gameObject.SetActive(false);
				costText.gameObject.SetActive(true);
				costIcon.gameObject.SetActive(true);
			}
			
			costText.text = cost.ToString();
			
			rectTr.localPosition = moveInStart;
			// The slide overshoots to displayPos plus shakeOffset, and the shake then settles back
			// to displayPos, e.g. 20 past the rest point and back.
			slideAnim.reset(moveInStart, displayPos + shakeOffset, moveInTime);
			shakeAnim.reset(displayPos + shakeOffset, displayPos, shakeTime);
			
			shaking = false;
			state = State.MovingIn;
		}
		
		/// <summary>
		/// 退场动画触发
		/// </summary>
		public void moveOut(object sender, object args) {
			// Exit reverses the entry: a snap to displayPos, a shake out to the offset position,
			// then a slide from there back to moveInStart.
			rectTr.localPosition = displayPos;
			shakeAnim.reset(displayPos, displayPos + shakeOffset, shakeTime);
			slideAnim.reset(displayPos + shakeOffset, moveInStart, moveOutTime);
			
			shaking = true;
			
			skipBtnObj.SetActive(false);
			// Disabling both buttons keeps a second move-out or a spend from starting during the
			// exit animation.
			continueBtn.interactable = false;
			state = State.MovingOut;
		}
		
		//////////////////////////////////////////////////////////////
		#endregion////////////////////////////////////////////////////
		#region
		
		/// <summary>
		/// 复位
		/// </summary>
		public void reset(object sender, object args) {
			// Calls regain on every indicator and re-enables the continue button before the next
			// game uses the panel.
			for (int i = 0; i < indicators.Length; ++i) {
				indicators[i].regain();
			}
			skipBtnObj.SetActive(false);
			continueBtn.interactable = true;
			
			rectTr.localPosition = moveInStart;
			state = State.Idle;
		}
		
		/// <summary>
		/// 开始倒数
		/// </summary>
		public void countDown(object sender, object args) {
			// Resets the timer animation before entering CountingDown; toggleSardinePanel calls
			// this to resume after the insufficient-card dialog.
			timerAnim.reset();
			state = State.CountingDown;
		}
		
		/// <summary>
		/// 确认对话框确认
		/// 续命牌不足
		/// </summary>
		void onConfirmDialogOk(object sender, object args) {
			// args must be the boxed int dialog id; id 0 is the insufficient-card dialog, whose OK
			// toggles the sardine panel through an event while the countdown stays paused.
			int idx = (int)args;
			if (idx == 0) {
				MainLogic.Events.trigger(EventName.onSardinePnlToggled);
			}
		}
		
		/// <summary>
		/// 确认对话框取消
		/// 续命牌不足
		/// </summary>
		void onConfirmDialogCancel(object sender, object args) {
			int idx = (int)args;
			// Cancelling the insufficient-card dialog moves the panel out without continuing,
			// which ends with ResurrectCountDownEnd.
			if (idx == 0) {
				moveOut(null, null);
			}
		}
		
		
		
		//////////////////////////////////////////////////////////////
		#endregion
	}
}
