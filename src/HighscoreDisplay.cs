/*
 * Shows a game-over panel with the stored highscore and, when this session set a new one, a
 * pulsing badge. Start subscribes to the event bus, fits child GUITextures, then hides everything;
 * GameOver reveals the panel, while ResetEnd and GameResurrected both clear and hide it through
 * reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighscoreDisplay : MonoBehaviour {
	public Text scoreText;
	public GameObject newHighscore;

	protected float scaleAmt;
	protected float angleAmt;

	void Start() {
		registerEvents();

		GUITexture[] textures = this.gameObject.GetComponentsInChildren<GUITexture>();

		foreach(GUITexture guiTexture in textures) {
			AdjustUI.adjust(guiTexture);
		}

		newHighscore.SetActive(false);
		this.gameObject.SetActive(false);
	}
	
	void reset() {
		scoreText.text = "0";
		newHighscore.SetActive(false);
		this.gameObject.SetActive(false);
	}

	void registerEvents() {
		MainLogic.Events.register(Dratetix.EventName.GameOver, onGameOver);
		MainLogic.Events.register(Dratetix.EventName.ResetEnd, onResetEnd);
		// A resurrection clears the panel exactly as a reset does.
		MainLogic.Events.register(Dratetix.EventName.GameResurrected, onResetEnd);
	}

	void onGameOver(object sender, object args) {
		SessionStat sessionStat = MainLogic.getInstance().sessionStat;

		this.gameObject.SetActive(true);

		if(sessionStat.isNewHighscore) {
			newHighscore.SetActive(true);
		}
		
		// Shows the stored highscore, not this session's score.
		scoreText.text = sessionStat.highscore.ToString();
	}

	void Update() {
		if(newHighscore.active) {
			// Scale swings between 0.96 and 1.04, one cycle every 2π/40 ≈ 0.16 seconds.
			scaleAmt = 1f + 0.04f * Mathf.Sin(Time.time * 40f);
			newHighscore.transform.localScale = new Vector3(scaleAmt, scaleAmt, 0f);
		}
	}

	void onResetEnd(object sender, object args) {
		reset();
	}
}
