/*
 * Scales the three GUIText labels with AdjustUI.uniformAdjust once at start; showHide then shows
 * or hides the whole notice object.
 */
using UnityEngine;

namespace Dratetix
{
    public class PirateNotice : MonoBehaviour
    {
        public GUIText pirate;
        public GUIText download;
        public GUIText copyright;

        // Use this for initialization
        void Start()
        {
            AdjustUI.uniformAdjust(pirate);
            AdjustUI.uniformAdjust(download);
            AdjustUI.uniformAdjust(copyright);
        }

        public void showHide(bool show)
        {
            gameObject.SetActive(show);
        }
    }
}
