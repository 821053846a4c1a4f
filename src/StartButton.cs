using UnityEngine;
using System.Collections;
using Dratetix;

/// <summary>
/// Fades a white mask in over fadeoutTime, then announces a scene switch and loads the session
/// scene.
/// </summary>
public class StartButton : GUIButton {
	
	public int sessionSceneIdx = 1;
	public GUITexture fadeoutMask;
	public float fadeoutTime = 0.5f;
	
	private float ticks = 0.0f;
	
	
	protected override void _clickHandler()
	{
		// Blocks further presses in the base, since the scene is about to change.
		triggered = true;
		
		ticks = 0.0f;
		
		fadeoutMask.gameObject.SetActive( true );
		
		StartCoroutine( fadeout() );
	}
	
	IEnumerator fadeout()
	{
		while( ticks < fadeoutTime )
		{
			// Blends the mask from clear to white; at 0.25 seconds of a 0.5-second fade it is half
			// white.
			fadeoutMask.color = Color.Lerp( Color.clear, Color.white, ( ticks / fadeoutTime ) );
			
			ticks += Time.deltaTime;
			
			yield return null;
		}
		
		// A fadeoutTime of zero skips the loop, so the switch happens in the same frame.
		TitleControl.Events.trigger( EventName.SceneSwitch );
		
		Application.LoadLevel( sessionSceneIdx );
	}
}
