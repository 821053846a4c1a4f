/*
 * Shows a bottom panel with a restart button after game over and a resume button while paused,
 * listening on MainLogic.Events; reset end, resurrection and resume all hide it. Start registers
 * the handlers and initializes both buttons before hiding the panel. The handlers can still
 * reactivate it because the event hub calls them directly.
 */
using UnityEngine;

using Dratetix;

public class LowerDisplay : MonoBehaviour
{
    public GameObject restartButton;
    public GameObject resumeButton;

    public RestartButton restartBtn;
    public ResumeButton resumeBtn;
	// Use this for initialization
	void Start ()
    {
        registerEvents();
        resumeBtn.initialize();
        restartBtn.initialize();
        gameObject.SetActive(false);
	}

    void reset()
    {
        gameObject.SetActive(false);
    }

    void registerEvents()
    {
        MainLogic.Events.register(EventName.GameOver, onGameOver);
        MainLogic.Events.register(EventName.ResetEnd, onResetEnd);
        MainLogic.Events.register(EventName.GameResurrected, onResetEnd);
        MainLogic.Events.register(EventName.GamePaused, onGamePaused);
        MainLogic.Events.register(EventName.GameResumed, onResetEnd);
    }

    void onGameOver(object sender, object args)
    {
        gameObject.SetActive(true);
        // The two buttons are exclusive: game over shows only restart, pause only resume.
        restartButton.SetActive(true);
        resumeButton.SetActive(false);
    }

    void onResetEnd(object sender, object args)
    {
        reset();
    }

    void onGamePaused(object sender, object args)
    {
        gameObject.SetActive(true);
        restartButton.SetActive(false);
        resumeButton.SetActive(true);
    }

    void onGameResumed(object sender, object args)
    {
        reset();
    }
}
