/*
 * Runs the game-over and pause panel with a restart button, a Unity Ads button and a remove-ads
 * button, reacting only to MainLogic.Events. Start registers the handlers and then hides the
 * panel. Because the event hub calls the handlers directly, onGameOver can reactivate the panel.
 * Game over shows restart plus whichever ad buttons apply. Pause shows the panel with restart
 * hidden. Reset end, resurrection and resume each fall back to reset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dratetix
{
    public class LowerGroup : MonoBehaviour
    {
        public GameObject RestartButton;
        public Button unityAdsButton;
        public Button removeAdsButton;

        // Use this for initialization
        void Start ()
        {
            registerEvents();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the panel and all three buttons and makes both ad buttons interactable again, so
        /// each game over starts from the same state.
        /// </summary>
        void reset()
        {
            gameObject.SetActive(false);
            RestartButton.SetActive(false);
            removeAdsButton.interactable = true;
            removeAdsButton.gameObject.SetActive(false);
            unityAdsButton.interactable = true;
            unityAdsButton.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update ()
        {
        
        }



        void registerEvents()
        {
            MainLogic.Events.register(EventName.GameOver, onGameOver);
            MainLogic.Events.register(EventName.ResetEnd, onResetEnd);
            MainLogic.Events.register(EventName.GameResurrected, onResetEnd);
            MainLogic.Events.register(EventName.GamePaused, onGamePaused);
            MainLogic.Events.register(EventName.GameResumed, onGameResumed);
        }

        void onGameOver(object sender, object args)
        {
            gameObject.SetActive(true);
            RestartButton.SetActive(true);
            // Visibility follows CanShowUnityAds, and the two analytics events are sent only when
            // the button is actually offered.
            unityAdsButton.gameObject.SetActive(MainLogic.getInstance().CanShowUnityAds);
            if(MainLogic.getInstance().CanShowUnityAds)
            {
                PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "InGame", "UnityAdsPrompted");
                PersistentSingleton<LibringController>.Instance.sendEvent("unity_ads_prompted", "UnityAdsPrompted", "GameOverUI");
            }
            // A missing hasAds key counts the same as 1; any other stored value keeps the
            // remove-ads button hidden whatever ShouldShowAds says.
            if(PlayerPrefs.HasKey("hasAds") == false || PlayerPrefs.GetInt("hasAds") == 1)
            {
                if(MainLogic.getInstance().ShouldShowAds)
                {
                    removeAdsButton.gameObject.SetActive(true);
                }
                else
                {
                    removeAdsButton.gameObject.SetActive(false);
                }
            }
            else
            {
                removeAdsButton.gameObject.SetActive(false);
            }
        }

        void onResetEnd(object sender, object args)
        {
            reset();
        }

        void onGamePaused(object sender, object args)
        {
            gameObject.SetActive(true);
            RestartButton.SetActive(false);
        }

        void onGameResumed(object sender, object args)
        {
            reset();
        }
    }
}
