/*
 * Plays a one-time logo intro as a three-phase state machine driven by ticks: fade in over
 * fadeTime, hold for displayTime, then fade out over fadeTime. At the end it sets the shared
 * IntroLogoFlag, raises LogoDisplayed on TitleControl.Events and deactivates. If the flag is
 * already set at Start, the object deactivates at once and the intro is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

using Dratetix;

public sealed class IntroLogo : MonoBehaviour
{
    public Image bg;
    public Image logo;

    public float displayTime = 1.0f;
    public float fadeTime = 0.5f;
    
    bool fadingIn = true;
    bool presenting = false;
    float ticks = 0f;
    Color originColor;

	// Use this for initialization
	void Start()
    {
        originColor = logo.color;
        if(PersistentSingleton<IntroLogoFlag>.Instance.shown)
        {
            gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update()
    {
        if(fadingIn)
        {
            logo.color = Color.Lerp(Color.clear, originColor, ticks / fadeTime);
            ticks += Time.deltaTime;
            if(ticks >= fadeTime)
            {
                // Leftover time carries into the hold phase: with fadeTime 0.5 and ticks reaching
                // 0.52, the hold starts at 0.02.
                ticks -= fadeTime;
                logo.color = originColor;
                fadingIn = false;
                presenting = true;
            }
        }
        else if(presenting)
        {
            ticks += Time.deltaTime;
            if(ticks >= displayTime)
            {
                ticks -= displayTime;
                presenting = false;
            }
        }
        else
        {
            logo.color = Color.Lerp(originColor, Color.clear, ticks/fadeTime);
            ticks += Time.deltaTime;
            if(ticks >= fadeTime)
            {
                PersistentSingleton<IntroLogoFlag>.Instance.shown = true;
                TitleControl.Events.trigger(EventName.LogoDisplayed, this, null);
                gameObject.SetActive(false);
            }
        }
	}
}
