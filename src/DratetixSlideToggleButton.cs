/*
 * Shows an on/off state with two overlaid slider images, keeping exactly one opaque white and the
 * other clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class DratetixSlideToggleButton : MonoBehaviour {
	public AudioSource clickSfx;
	public bool hasSfx = false;

	public Image onSlider;
	public Image offSlider;
	
	protected bool triggered = false;
	protected bool isOn = true;

	protected static Color normalColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

	protected Rect inset;
	
	void Awake()
	{
	}
	
	void Start()
	{
		// Subclasses supply the starting state; the default always reports on.
		isOn = _getOnState();
		if( isOn )
		{
			onSlider.color = normalColor;
			offSlider.color = Color.clear;
		}
		else
		{
			onSlider.color = Color.clear;
			offSlider.color = normalColor;
		}

		_additionalInit();
	}
	
	void OnMouseDown()
	{
		// clickSfx must be assigned whenever hasSfx is set, because it is played without a null
		// check.
		if( hasSfx )
		{
			clickSfx.Play();
		}

		// The handler returns the new state; the default simply inverts isOn, and the sliders are
		// then repainted to match.
		isOn = _clickHandler();
		if( isOn )
		{
			onSlider.color = normalColor;
			offSlider.color = Color.clear;
		}
		else
		{
			onSlider.color = Color.clear;
			offSlider.color = normalColor;
		}
	}

	public virtual void initByParent()
	{
	}

	protected virtual bool _getOnState()
	{
		return true;
	}

	protected virtual bool _clickHandler()
	{
		return !isOn;
	}
	
	protected virtual void _additionalInit()
	{}
}
