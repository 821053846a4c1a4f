/*
 * A scaled-sprite button driven by game-hub events instead of mouse callbacks: a down event
 * shrinks the transform, and an up event restores it and runs the click, optionally after the
 * click sound. Its handlers ignore sender and arguments, so every registered instance reacts to
 * every down and up event.
 */
using UnityEngine;
using System.Collections;
using Dratetix;

public class ObjectButton : MonoBehaviour
{
	public float resizeFactor = 0.9f;

	public SpriteRenderer img;
	public AudioSource clickSfx;
	public bool hasSfx = false;
	public bool waitForSfx = true;
	
	protected bool triggered = false;

	float playbackTime = 0.5f;
	
	protected float originScale;

	void Start()
	{
		// Only the x scale is recorded, and the effects set all three axes from it; a local scale
		// of 2 becomes 1.8 on press.
		originScale = transform.localScale.x;

		if ( clickSfx != null ) {
			// clip must be set whenever clickSfx is, since its length is read directly.
			playbackTime = clickSfx.clip.length;
		}
		
		// Needs the game hub to exist at Start.
		MainLogic.Events.register( EventName.ObjectButtonDown, onButtonDown );
		MainLogic.Events.register( EventName.ObjectButtonUp, onButtonUp );

		_additionalInit();
	}

	IEnumerator delayedTrigger()
	{
		// Unlike the GUI button, this wait does not check for pause.
		yield return new WaitForSeconds( playbackTime );
		
		clickSfx.Stop();
		triggered = false;
		_clickHandler();
	}
	
	public virtual void initByParent()
	{
	}
	
	protected virtual void _additionalInit()
	{}
	
	protected virtual void _clickHandler()
	{}
	
	protected virtual void _mouseDownEffect()
	{
		transform.localScale = Vector3.one*originScale * resizeFactor; 
	}
	
	protected virtual void _mouseUpEffect()
	{
		transform.localScale = Vector3.one*originScale; 
	}

	void onButtonDown( object sender, object args )
	{
		if( triggered )
			return;

		_mouseDownEffect();
	}

	void onButtonUp( object sender, object args )
	{
		// While a delayed click is pending, both down and up events are ignored.
		if( triggered )
			return;

		_mouseUpEffect();
		
		if( hasSfx )
		{
			triggered = true;
			clickSfx.Stop();
			clickSfx.Play();
			if( waitForSfx )
			{
				StartCoroutine( delayedTrigger() );
			}
			else
			{
				triggered = false;
				_clickHandler();
			}
		}else{
			_clickHandler();
		}
	}
}
