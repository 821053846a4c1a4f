/*
 * Flashes a prompt that fades from white to clear over fadeoutTime through a PowerColorAnimator
 * with power 2, then deactivates. The animation is built on the first showPrompt, and each call
 * restarts it from the beginning.
 */
using UnityEngine;

using Dratetix;

public class ScrnshotPrompt : MonoBehaviour
{
    public GUITexture mask;
    public GUIText prompt;
    public float fadeoutTime = 0.3f;

    bool initialized = false;
    bool showing = false;

    ParamAnimation<Color> fadeAnim;

    public void showPrompt()
    {
        if(!initialized)
        {
            initialize();
        }

        fadeAnim.reset();
        gameObject.SetActive(true);

        showing = true;
    }

    public void reset()
    {
        fadeAnim.reset();
        gameObject.SetActive(false);
    }

    void initialize()
    {
        fadeAnim = new ParamAnimation<Color>(Color.white, Color.clear, fadeoutTime, new PowerColorAnimator(2f));
        AdjustUI.adjust(prompt);
        initialized = true;
    }

    void Update()
    {
        if(showing)
        {
            fadeAnim.progress(Time.deltaTime);
            // progress only advances the animation; the colour is read back from CurrentValue.
            prompt.color = fadeAnim.CurrentValue;
            if(fadeAnim.Completed)
            {
                showing = false;
                gameObject.SetActive(false);
            }
        }
    }
}
