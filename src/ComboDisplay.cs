/*
 * Shows the current combo count as text, a cycling count badge and a multiplier image, and gives
 * the badge a short pop each time the combo grows. All state changes come from MainLogic events.
 * GainCombo advances the display. LoseCombo, ResetEnd, GameResurrected and GameOver all clear it
 * and hide the object. Update only drives the pop animation while the game is running.
 */
using UnityEngine;
using Dratetix;
using System.Text;

public class ComboDisplay : MonoBehaviour {
	
	public Texture[] countImages;
	public Texture[] factorImages;
	public GUITexture countImg;
	public GUITexture factorImg;
	public GUIText countText;

	private StringBuilder textBuilder;
	private ParamAnimation<float> popAnim;
	private bool showingCombo;
	private bool popingBadge;

	private int countNum;
	private int factorNum;
	private int comboPerLevel;
	private int comboCount;
	private int factorIdx;
	
	private Rect originInset;
	private Rect scaleInset;

	private float popScale = 1.2f;
	private float popTime = 0.2f;


	
	private void Start() {
		registerEvents();
		AdjustUI.adjust(countImg);
		AdjustUI.adjust(factorImg);
		AdjustUI.adjust(countText);
		// The inset is captured after AdjustUI so that the pop scales from the adjusted size.
		originInset = countImg.pixelInset;
		popAnim = new ParamAnimation<float>(1, popScale, popTime, new PeakFloatAnimator());

		textBuilder = new StringBuilder(4);
		countNum = countImages.Length;
		factorNum = factorImages.Length;
		comboPerLevel = MainLogic.getInstance().config.comboPerLevel;
		reset();
	}
	
	/// <summary>
	/// While the game is not running, the pop freezes mid-way and resumes later.
	/// </summary>
	private void Update() {
		if(MainLogic.getInstance().GameRunning) {
			if(popingBadge) {
				scaleBadge(popAnim.progress(Time.deltaTime));
				if(popAnim.Completed) {
					countImg.pixelInset = originInset;
					popingBadge = false;
				}
			}
		}
	}
	
	
	
	private void registerEvents() {
		MainLogic.Events.register(EventName.ResetEnd, onResetEnd);
		MainLogic.Events.register(EventName.GameResurrected, onResetEnd);
		MainLogic.Events.register(EventName.GameOver, onResetEnd);
		MainLogic.Events.register(EventName.GainCombo, gainCombo);
		MainLogic.Events.register(EventName.LoseCombo, loseCombo);
	}
	
	private void reset() {	
		comboCount = 0;
		factorIdx = 0;
		showingCombo = false;
		popingBadge = false;
		countImg.pixelInset = originInset;
		gameObject.SetActive(false);
	}
	
	private void scaleBadge(float scale) {
		scaleInset = originInset;
		// This keeps the badge centred while it scales. With width 100 and scale 1.2, x moves by
		// 100 × -0.2 × 0.5 = -10 and the width becomes 120.
		scaleInset.x += scaleInset.width * (1 - scale) * 0.5f;
		scaleInset.y += scaleInset.height * (1 - scale) * 0.5f;
		scaleInset.width *= scale;
		scaleInset.height *= scale;
		countImg.pixelInset = scaleInset;
	}
	
	private void onResetEnd(object sender, object args) {
		reset();	
	}
	
	private void gainCombo(object sender, object args) {
		comboCount ++;
		// A single hit is not shown; the display appears from the second consecutive gain.
		if(comboCount > 1) {
			if(!showingCombo) {
				showingCombo = true;
				gameObject.SetActive(true);
			}

			textBuilder.Length = 0;
			textBuilder.Append(comboCount);
			countText.text = textBuilder.ToString();

			// Badges cycle. With 5 images, combo 7 uses countImages[2].
			countImg.texture = countImages[comboCount % countNum];
			// With comboPerLevel 10, combo 25 gives index 2. The index is clamped to the last
			// factor image.
			factorIdx = comboCount / comboPerLevel;
			if(factorIdx >= factorNum) {
				factorIdx = factorNum - 1;
			}
			factorImg.texture = factorImages[factorIdx];

			popAnim.reset();
			popingBadge = true;
		}
	}

	private void loseCombo(object sender, object args) {
		reset();
	}
	
}
