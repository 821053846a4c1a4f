/*
 * Persistent singleton holding the flag that records that the intro logo has finished.
 */
using UnityEngine;

public class IntroLogoFlag : Dratetix.PersistentSingleton<IntroLogoFlag>
{
    public bool shown = false;
}
