/*
 * Base press-and-release behaviour for texture buttons: press shrinks the texture about its
 * centre, release restores it, then the click runs. Subclasses override the protected hooks; Awake
 * records the adjusted inset that the effects rely on. A click can be replaced by an ad, or
 * delayed until the click sound ends, with triggered blocking further input meanwhile.
 */
using UnityEngine;
using System.Collections;
using Dratetix;

public class GUIButton : MonoBehaviour
{
	/// <summary>
	/// Scale applied on press; with 0.9 a 100-by-50 inset becomes 90-by-45 and moves by 5 and 2.5
	/// to stay centred.
	/// </summary>
	public float resizeFactor = 0.9f;

	public bool isAdsTrigger = false;
	public AudioSource clickSfx;
	public bool hasSfx = false;
	public bool waitForSfx = true;

	public bool useUniformAdjust = false;

	protected GUITexture img;
	protected Rect inset;
	protected bool isEnabled = true;
	protected bool triggered = false;

	/// <summary>
	/// Fallback delay used when no clip is assigned.
	/// </summary>
	float playbackTime = 0.5f;

	bool shownAd = false;
	
	void Awake()
	{
		// The texture is adjusted before its inset is recorded, so the effects always restore the
		// adjusted rect.
		img = gameObject.guiTexture;
		
		if ( useUniformAdjust ) {
			AdjustUI.uniformAdjust( img );
		} else {
			AdjustUI.adjust( img );
		}

		// Record the inset
		inset = img.pixelInset;
	}
	
	void Start()
	{
		if ( clickSfx != null ) {
			playbackTime = clickSfx.clip.length;
		}

		_additionalInit();
	}

	void OnMouseDown()
	{
		// Presses are ignored while a delayed click is pending or the button is disabled.
		if( triggered || !isEnabled )
			return;
		
		_mouseDownEffect();
	}

	void OnMouseUp()
	{
		if( triggered || !isEnabled )
			return;
		
		_mouseUpEffect();

		// An ad trigger raises PreShowAds whenever ads are due, but only skips the click when the
		// ad can actually be shown.
		if ( isAdsTrigger ) {
			if ( MainLogic.getInstance().ShouldShowAds ) {
				MainLogic.Events.trigger( EventName.PreShowAds, this, null );
				if ( MainLogic.getInstance().CanShowAds ) {
					MainLogic.getInstance().execute( Command.ShowAds );
					return;
				}
			}
		}
		
		if( hasSfx )
		{
			// Set before playing, so repeated presses during the sound are ignored.
			triggered = true;
			// Stopping first restarts the clip from its beginning.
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

	public void enable() {
		isEnabled = true;
		_enabledEffect();
	}

	public void disable() {
		isEnabled = false;
		_disabledEffect();
	}

	IEnumerator delayedTrigger()
	{
		// When the game reports itself paused, the click waits a single frame instead of the clip
		// length.
		if ( MainLogic.Events != null && MainLogic.getInstance().GamePaused ) {
			yield return null;
		} else {
			yield return new WaitForSeconds( playbackTime );
		}

		clickSfx.Stop();
		// triggered is cleared before the handler runs, so the handler may itself set it again.
		triggered = false;
		_clickHandler();
	}

	public virtual void initByParent()
	{
	}

	protected virtual void _enabledEffect()
	{}

	protected virtual void _disabledEffect()
	{}

	protected virtual void _mouseDownEffect()
	{
		Rect tempRect = inset;
		tempRect.x += tempRect.width * (1.0f - resizeFactor) * 0.5f;
		tempRect.y += tempRect.height * (1.0f - resizeFactor) * 0.5f;
		tempRect.width *= resizeFactor;
		tempRect.height *= resizeFactor;
		img.pixelInset = tempRect;
	}

	protected virtual void _mouseUpEffect()
	{
		img.pixelInset = inset;
	}

	protected virtual void _clickHandler()
	{}
	
	protected virtual void _additionalInit()
	{}
}
