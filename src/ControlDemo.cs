/*
 * Plays a looping on-screen tutorial showing a cat either sliding into a box or jumping onto one,
 * with a hand showing the matching touch. Every sprite is a GUITexture moved by rewriting its
 * pixelInset. All timing uses Time.unscaledDeltaTime, so the demo runs even while Time.timeScale
 * is 0. Start records starting insets, builds the animations from marker positions and parks the
 * demo; show() picks the variant and starts it, and hide() parks it again. Update cycles through
 * setup, running and stopped, and _reset restores everything so the cycle repeats until hide().
 */
using UnityEngine;
using Dratetix;

public sealed class ControlDemo : MonoBehaviour {
	//-------------------------
	// GUI Textures
	//-------------------------
	// 猫
	public GUITexture cat;
	// 滑瓶障礙
	public GUITexture slideBox;
	// 跳瓶障礙-背
	public GUITexture jumpBoxBack;
	// 跳瓶障礙-前
	public GUITexture jumpBoxFront;
	// 手
	public GUITexture hand;
	// 台面
	public GUITexture platform;
	// 背景
	public GUITexture background;
	// 滑動
	public GUITexture swipeIndicator;
	// 觸屏標記
	public GUITexture pressMark;
	// 動作-標記
	public GUITexture actionMarker;
	// 動作-終點標記
	public GUITexture endMarker;
	// 動作-跳躍標記
	public GUITexture jumpMarker;

	// 猫.準備
	public Texture2D catReadyImg;
	// 猫.跑步
	public Texture2D catRunImg;
	// 猫.乗滑
	public Texture2D catSlideImg;
	// 猫.跳躍
	public Texture2D catJumpImg;

	// 手.準備
	public Texture2D handReadyImg;
	// 手.触屏
	public Texture2D handPressImg;

	//-------------------------
	// UI Text
	//-------------------------
	public GUIText title;
    //-------------------------
    // GameObjects
    //-------------------------
    public GameObject btnGrp;
    public GameObject sardineObj;
    public GameObject scoreObj;

	//-------------------------
	// 動作演示 Functions
	//-------------------------
	// 点击此对象显示的时候關閉
	public void hide() {
		// Moving this transform to y = -2 takes it outside the 0–1 viewport range. DemoHiding has
		// no case in Update, so nothing advances while hidden.
		transform.position = Vector3.down * 2f;
		_demoState = DemoHiding;
        // Clears the flag set by show() and brings back the sardine and score objects it hid.
        MainLogic.getInstance().inDemo = false;
        sardineObj.SetActive(true);
        scoreObj.SetActive(true);
		pressMark.gameObject.SetActive(false);
	}
	// 点击此对象隐藏的時候顯示
	public void show(bool forSliding) {
		// Restarts from DemoSetup with every sprite at its recorded position; the variant set next
		// decides which branch the cat takes when its run finishes.
		transform.position = Vector3.zero;
		_reset();
		
		demoSliding = forSliding;
		if (demoSliding) {
			slideBox.gameObject.SetActive(true);
			jumpBoxBack.gameObject.SetActive(false);
			jumpBoxFront.gameObject.SetActive(false);

			title.text = slideTitle;
		} else {
			slideBox.gameObject.SetActive(false);
			jumpBoxBack.gameObject.SetActive(true);
			jumpBoxFront.gameObject.SetActive(true);

			title.text = jumpTitle;
		}
		// The button group stays hidden during the pass and reappears only when the pass reaches
		// DemoStopped.
		btnGrp.gameObject.SetActive(false);
        MainLogic.getInstance().inDemo = true;
        sardineObj.SetActive(false);
        scoreObj.SetActive(false);
    }


    //-------------------------
    // 動畫 variables
    //-------------------------
    private Vector2 _catPos;
	private Vector2 _slideBoxPos;

	private Vector2 _jumpBoxBackPos;
	private Vector2 _jumpBoxFrontPos;
    
    private Vector2 _handPos;

	// 演示delay
	public float setupTime = 0.5f;
	// 跑步时间s
	public float runTime = 0.5f;
	// 滑动障碍时间s
	public float slideTime = 0.3f;	
	// 滚动障碍时间s
	public float slideBoxTime = 0.2f;	
	// 奔跑跳躍时间s
	public float jumpTime = 0.5f;
	// 停止时间s
	public float stopTime = 1.0f;
	// 滑动時間t
	public float swipeTime = 0.2f;

	/// <summary>
	/// pixelInset is a Rect property, so each move copies it here, edits x or y, and assigns it
	/// back; editing a field of the property directly does not compile.
	/// </summary>
	private Rect _tmpInset;

	//-------------------------
	// 動畫 state
	//-------------------------
	const int CatReady = 0;
	const int CatRunning = 1;
	const int CatSliding = 2;
	const int CatSlidingBox = 3;
    const int CatJumped = 4;
    const int CatStopped = 5;

	const int HandReady = 0;
	const int HandPressed = 1;
	const int HandSwiping = 2;
    const int HandLifted = 3;

	const int DemoSetup = 0;
    const int DemoRunning = 1;
    const int DemoStopped = 2;
    const int DemoHiding = 3;

    public int _catState;
	public int _handState;
    public int _demoState;

	// 跑步 animation
	private ParamAnimation<float> _runAnim;
	// 滑动 animation
	private ParamAnimation<float> _slideAnim;
	// 滚动 animation
	private ParamAnimation<float> _slideBoxAnim;
	// 滚动 animation
	private ParamAnimation<float> _boxSlideAnim;
	// 跳跃 animation X
	private ParamAnimation<float> _jumpXAnim;
	// 跳跃 animation Y
	private ParamAnimation<float> _jumpYAnim;
	// 滑動 animation
	private ParamAnimation<float> _swipeAnim;

	/// <summary>
	/// Shared timer for the setup delay and the stop pause. It is zeroed when setup ends and in
	/// _reset, so the stop pause always counts from 0.
	/// </summary>
	private float _ticks;
	// 手跟cat 高度差
	private float _diff;
	//-------------------------


	// 滑动障碍物時候的提示文字
	public string slideTitle = "Sliding";
	// 跳跃障碍物時候的提示文字
	public string jumpTitle = "Jumping";
	// 中文滑动障碍物時候的提示文字
	public string slideTitleCn = string.Empty;
	// 中文跳跃障碍物時候的提示文字
	public string jumpTitleCn = string.Empty;

	// 滑动障碍物 対象
	public bool demoSliding = true;

    /// <summary>
    /// Every sprite goes through AdjustUI first, so all positions and sizes read below are the
    /// adjusted ones. This includes the animation endpoints and the hand-to-mark offset. The three
    /// markers are made fully transparent, but their insets still serve as reference points for
    /// those endpoints.
    /// </summary>
    void Start() {
		AdjustUI.adjust(cat);
		AdjustUI.adjust(slideBox);
		AdjustUI.adjust(jumpBoxBack);
		AdjustUI.adjust(jumpBoxFront);
		AdjustUI.adjust(hand);
		AdjustUI.adjust(platform);
		AdjustUI.adjust(background);
		AdjustUI.adjust(swipeIndicator);
		AdjustUI.adjust(actionMarker);
		AdjustUI.adjust(endMarker);
		AdjustUI.adjust(jumpMarker);
		AdjustUI.adjust(title);
		AdjustUI.adjust(pressMark);

		// 記住初期位置
		_catPos = new Vector2(cat.pixelInset.x, cat.pixelInset.y);
		// These saved insets are what _reset writes back before each pass.
		_slideBoxPos = new Vector2(slideBox.pixelInset.x, slideBox.pixelInset.y);
		_jumpBoxBackPos = new Vector2(jumpBoxBack.pixelInset.x, jumpBoxBack.pixelInset.y);
		_jumpBoxFrontPos = new Vector2(jumpBoxFront.pixelInset.x, jumpBoxFront.pixelInset.y);
		_handPos = new Vector2(hand.pixelInset.x, hand.pixelInset.y);

		// 角色色設定
		// 隠すもの
		actionMarker.color = Color.clear;
		// 隠すもの
		endMarker.color = Color.clear;
		// 隠すもの
		jumpMarker.color = Color.clear;

		// 跑步 animation
		_runAnim = new ParamAnimation<float>(cat.pixelInset.x, actionMarker.pixelInset.x - cat.pixelInset.width, runTime, new PowerFloatAnimator(2f));
		// 滑动 animation
		_slideAnim = new ParamAnimation<float>(actionMarker.pixelInset.x - cat.pixelInset.width, slideBox.pixelInset.x - cat.pixelInset.width * 0.5f, slideTime, new PowerFloatAnimator(0.5f));
		// 滚动 animation
		_slideBoxAnim = new ParamAnimation<float>(slideBox.pixelInset.x - cat.pixelInset.width * 0.5f, endMarker.pixelInset.x - cat.pixelInset.width, slideBoxTime, new LinearFloatAnimator());
		// 滚动 animation
		_boxSlideAnim = new ParamAnimation<float>(slideBox.pixelInset.x, endMarker.pixelInset.x - slideBox.pixelInset.width - cat.pixelInset.width * 0.25f, slideBoxTime, new LinearFloatAnimator());
		// 跳跃 animation X
		_jumpXAnim = new ParamAnimation<float>(actionMarker.pixelInset.x - cat.pixelInset.width, jumpBoxBack.pixelInset.x + (jumpBoxBack.pixelInset.width - cat.pixelInset.width * 1.2f) * 0.5f, jumpTime, new LinearFloatAnimator());
		// 跳跃 animation Y
		_jumpYAnim = new ParamAnimation<float>(cat.pixelInset.y, jumpMarker.pixelInset.y, jumpTime, new PolaFloatAnimator(0.5f));
		// 滑動 animation
		_swipeAnim = new ParamAnimation<float>(hand.pixelInset.y, hand.pixelInset.y + swipeIndicator.pixelInset.height * 1.5f, swipeTime, new LinearFloatAnimator());
		
		// 导演高
		_diff = pressMark.pixelInset.y - hand.pixelInset.y;

		// 中文の場合にテキスト修正
		if (MainLogic.getInstance().ChineseVersion) {
			// The titles are swapped before hide() and any show(), which is where slideTitle and
			// jumpTitle are read.
			slideTitle = slideTitleCn;
			jumpTitle = jumpTitleCn;

			title.fontStyle = FontStyle.Bold;
			// Shrinks the font to 80%, truncating: 20 becomes 16 and 25 becomes 20.
			title.fontSize = (int)(title.fontSize * 0.8f);
		}

		// Start ends with the demo parked in DemoHiding, so nothing plays until show() is called.
		hide();
    }

	void Update() {
        switch (_demoState) {
            case DemoSetup:
                // Waits setupTime (0.5 s by default) in unscaled seconds before the cat starts
                // running.
                _ticks += Time.unscaledDeltaTime;
                if (_ticks >= setupTime) {
                    _ticks = 0;

                    // set to running state
                    cat.texture = catRunImg;
                    hand.texture = handPressImg;
                    pressMark.gameObject.SetActive(true);
                    _tmpInset = pressMark.pixelInset;
                    // The press mark sits _diff above the hand's current y, using the offset
                    // measured in Start; the same offset is applied again whenever the hand moves.
                    _tmpInset.y = hand.pixelInset.y + _diff;
                    pressMark.pixelInset = _tmpInset;
                    _demoState = DemoRunning;

                    _catState = CatRunning;
                    _handState = HandPressed;
                }
                break;
            case DemoRunning:
                // cat movement
                switch (_catState) {
                    // _runAnim eases the cat from its start to the point where its right edge
                    // meets the action marker (marker x minus cat width).
                    case CatRunning:
                        _tmpInset = cat.pixelInset;
                        _tmpInset.x = _runAnim.progress(Time.unscaledDeltaTime);
                        cat.pixelInset = _tmpInset;

                        if (_runAnim.Completed) {
                            // The variant takes effect only here. Sliding lifts the hand and drops
                            // the press mark; jumping shows the swipe indicator and starts the
                            // hand's swipe alongside the jump.
                            if (demoSliding) {
                                cat.texture = catSlideImg;
                                hand.texture = handReadyImg;
                                pressMark.gameObject.SetActive(false);
                                _catState = CatSliding;
                                _handState = HandLifted;
                            } else {
                                cat.texture = catJumpImg;
                                swipeIndicator.gameObject.SetActive(true);
                                _catState = CatJumped;
                                _handState = HandSwiping;
                            }
                        }
                        break;
                    // _slideAnim continues from the run's end to half a cat width before the slide
                    // box's left edge, so the cat's right half ends up overlapping the box.
                    case CatSliding:
                        _tmpInset = cat.pixelInset;
                        _tmpInset.x = _slideAnim.progress(Time.unscaledDeltaTime);
                        cat.pixelInset = _tmpInset;

                        if (_slideAnim.Completed) {
                            _catState = CatSlidingBox;
                        }
                        break;
                    // Cat and box move together in this phase: both animations are linear and last
                    // slideBoxTime. The cat heads to one cat width before the end marker, and the
                    // box to its own width plus a quarter cat width before it.
                    case CatSlidingBox:
                        _tmpInset = cat.pixelInset;
                        _tmpInset.x = _slideBoxAnim.progress(Time.unscaledDeltaTime);
                        cat.pixelInset = _tmpInset;

                        _tmpInset = slideBox.pixelInset;
                        _tmpInset.x = _boxSlideAnim.progress(Time.unscaledDeltaTime);
                        slideBox.pixelInset = _tmpInset;

                        // Only the cat's animation is checked; the box's has the same duration.
                        // Once shown here, the button group stays visible through later replays,
                        // because _reset does not hide it.
                        if (_slideBoxAnim.Completed) {
                            _catState = CatStopped;
                            _demoState = DemoStopped;
                            btnGrp.SetActive(true);
                        }
                        break;
                    // X runs linearly from the run's end to a point that centres a span 1.2 cat
                    // widths wide on the back jump box. For example, box x 100, box width 80 and
                    // cat width 40 give 100 + (80 − 48) / 2 = 116. Y runs from the cat's start
                    // height to the jump marker's height over the same jumpTime.
                    case CatJumped:
                        _tmpInset = cat.pixelInset;
                        _tmpInset.x = _jumpXAnim.progress(Time.unscaledDeltaTime);
                        _tmpInset.y = _jumpYAnim.progress(Time.unscaledDeltaTime);
                        cat.pixelInset = _tmpInset;

                        // Only X is checked; Y uses the same jumpTime.
                        if (_jumpXAnim.Completed) {
                            hand.texture = handReadyImg;
                            swipeIndicator.gameObject.SetActive(false);
                            pressMark.gameObject.SetActive(false);
                            _catState = CatStopped;
                            _handState = HandLifted;
                            _demoState = DemoStopped;
                            btnGrp.SetActive(true);
                        }
                        break;
                }

                // The swipe runs independently of the cat state. With the defaults it takes 0.2 s
                // of the 0.5 s jump, and after that the hand stays at the top of the swipe until
                // the jump ends.
                if (_handState == HandSwiping) {
                    _tmpInset = hand.pixelInset;
                    _tmpInset.y = _swipeAnim.progress(Time.unscaledDeltaTime);
                    hand.pixelInset = _tmpInset;

                    _tmpInset = pressMark.pixelInset;
                    _tmpInset.y = hand.pixelInset.y + _diff;
                    pressMark.pixelInset = _tmpInset;

                    if (_swipeAnim.Completed) {
                        _handState = HandPressed;
                    }
                }
                break;
            case DemoStopped:
                // After stopTime (1 s by default), _reset sends the demo back to DemoSetup for
                // another pass.
                _ticks += Time.unscaledDeltaTime;
                if (_ticks >= stopTime) {
                    _reset();
                }
                break;
        }
    }

    /// <summary>
    /// Returns every sprite and state to the start of a pass; show() calls it, and DemoStopped
    /// calls it to replay. Each of the seven animations gets reset() here so the next pass can
    /// progress them again.
    /// </summary>
    private void _reset() {
		_runAnim.reset();
		_slideAnim.reset();
		_slideBoxAnim.reset();
		_boxSlideAnim.reset();
		_jumpXAnim.reset();
		_jumpYAnim.reset();
		_swipeAnim.reset();

		// zurücksetzen
		_tmpInset = cat.pixelInset;
		_tmpInset.x = _catPos.x;
		_tmpInset.y = _catPos.y; 
		cat.pixelInset = _tmpInset;

		_tmpInset = slideBox.pixelInset;
		_tmpInset.x = _slideBoxPos.x;
		_tmpInset.y = _slideBoxPos.y;
		slideBox.pixelInset = _tmpInset;

		_tmpInset = jumpBoxBack.pixelInset;
		_tmpInset.x = _jumpBoxBackPos.x;
		_tmpInset.y = _jumpBoxBackPos.y;
		jumpBoxBack.pixelInset = _tmpInset;

		_tmpInset = jumpBoxFront.pixelInset;
		_tmpInset.x = _jumpBoxFrontPos.x;
		_tmpInset.y = _jumpBoxFrontPos.y;
		jumpBoxFront.pixelInset = _tmpInset;

		_tmpInset = hand.pixelInset;
		_tmpInset.x = _handPos.x;
		_tmpInset.y = _handPos.y;
		hand.pixelInset = _tmpInset;


		// set to initial state
		cat.texture = catReadyImg;
		hand.texture = handReadyImg;
		
		// The press mark is not touched here; both running branches already turn it off before
		// reaching DemoStopped.
		swipeIndicator.gameObject.SetActive(false);

		_ticks = 0;
		// Returning to DemoSetup restarts the setupTime wait, since _ticks was just zeroed.
		_demoState = DemoSetup;

		_catState = CatReady;
		_handState = HandReady;
    }

}
