/*
 * Shows the total score and a "+N" round score, each counting toward its target through its own
 * animation. Update advances them only while MainLogic reports the game running. UpdateScore
 * carries a boxed bool as sender: false sets the pending round increment and animates the "+N"
 * text, while true commits that increment into the total and hides the round text. ResetEnd zeroes
 * everything, and GameResurrected zeroes and then restores the total from sessionStat.
 */
using UnityEngine.UI;
using UnityEngine;

using System.Text;

using Dratetix;

public class ScoreDisplay : MonoBehaviour
{
    public Text scoreText;
    public Text roundScoreText;

    float currentScore;
    float scoreIncrement;

    ParamAnimation<float> scoreAnim;

    float currentRoundScore;
    bool updatingScore;
    bool updatingRoundScore;

    ParamAnimation<float> roundScoreAnim;

    float animTime = 0.5f;

    StringBuilder textBuilder;

	// Use this for initialization
	void Start()
    {
        registerEvents();
        foreach(var element in gameObject.GetComponentsInChildren<GUITexture>())
        {
            AdjustUI.adjust(element);
        }

        roundScoreText.gameObject.SetActive(false);
        // Both animations start as 0-to-0 placeholders and are reset with real ranges when scores
        // change.
        scoreAnim = new ParamAnimation<float>(0, 0, animTime, new LinearFloatAnimator());
        roundScoreAnim = new ParamAnimation<float>(0, 0, animTime, new LinearFloatAnimator());

        textBuilder = new StringBuilder();
	}
	
	// Update is called once per frame
	void Update()
    {
        // While the game isn't running, both count-ups freeze and continue from where they stopped
        // once it resumes.
        if(MainLogic.getInstance().GameRunning)
        {
            if(updatingScore)
            {
                currentScore = scoreAnim.progress(Time.deltaTime);
                textBuilder.Length = 0;
                textBuilder.Append((int)currentScore);
                scoreText.text = textBuilder.ToString();
                if(scoreAnim.Completed)
                {
                    updatingScore = false;
                }
            }

            if(updatingRoundScore)
            {
                currentRoundScore = roundScoreAnim.progress(Time.deltaTime);
                textBuilder.Length = 0;
                textBuilder.Append('+');
                textBuilder.Append((int)currentRoundScore);
                roundScoreText.text = textBuilder.ToString();
                
                if(roundScoreAnim.Completed)
                {
                    updatingRoundScore = false;
                }
            }

            
        }
	}

    void registerEvents()
    {
        MainLogic.Events.register(EventName.ResetEnd, onResetEnd);
        MainLogic.Events.register(EventName.GameResurrected, syncScore);
        MainLogic.Events.register(EventName.UpdateScore, updateScore);
    }

    void reset()
    {
        currentScore = 0;
        scoreIncrement = 0;
        currentRoundScore = 0;
        updatingScore = false;
        updatingRoundScore = false;

        scoreText.text = "0";
        roundScoreText.text = "+0";
        roundScoreText.gameObject.SetActive(false);
    }

    void onResetEnd(object sender, object args)
    {
        reset();
    }

    void syncScore(object sender, object args)
    {
        reset();
        currentScore = MainLogic.getInstance().sessionStat.score;
        // The restored score is shown at once, without animation.
        scoreText.text = currentScore.ToString();
    }

    void updateScore(object sender, object args)
    {
        if((bool)sender)
        {
            // A commit that arrives during an animation first brings that animation to its end, so
            // no increment is lost.
            if(updatingScore)
            {
                currentScore = scoreAnim.progress(animTime);
            }
            // With a total of 100 and 25 pending, the total counts from 100 to 125 over animTime.
            scoreAnim.reset(currentScore, currentScore + scoreIncrement, animTime);
            currentRoundScore = 0f;
            roundScoreText.text = "0";
            roundScoreText.gameObject.SetActive(false);
            scoreIncrement = 0;
            updatingScore = true;
        }
        else
        {
            // args must be a boxed float. It replaces the pending increment rather than adding to
            // it, so 30 then 45 ends on "+45", animating from the round value already shown.
            scoreIncrement = (float)args;
            roundScoreAnim.reset(currentRoundScore, scoreIncrement, animTime);
            roundScoreText.gameObject.SetActive(true);
            updatingRoundScore = true;
        }
    }
}
