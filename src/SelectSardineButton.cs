/*
 * Selects a sardine purchase tier in its panel group, highlighting its own selection frame and
 * tinting and shrinking its frame while pressed.
 */
using UnityEngine;
using Dratetix;

public class SelectSardineButton : GUIButton {

	public GameObject selectFrame;

	public GUITexture frameImage = null;
	public GUITexture[] images = null;
	public GUIText[] labels = null;
	public CurrencyTier tier = CurrencyTier.SardineTier1;

	public Color upColor;
	public Color downColor;

	public SardinePanelGroup sardinePanelGroup;

	protected override void _additionalInit()
	{
		// images and labels are assigned in the inspector and must be non-null, since their
		// lengths are read here.
		AdjustUI.adjust( frameImage );

		for( int i = 0; i < images.Length; ++i ) {
			AdjustUI.adjust( images[i] );
		}

		for( int i = 0; i < labels.Length; ++i ) {
			AdjustUI.adjust( labels[i] );
		}
	}

	protected override void _clickHandler()
	{
		// All frames are cleared before this one is activated, so exactly this button's frame ends
		// up shown.
		sardinePanelGroup.setPurchaseTier( tier );
		sardinePanelGroup.unselectSelectFrames();
		selectFrame.SetActive( true );
	}

	protected override void _mouseDownEffect()
	{
		base._mouseDownEffect();
		// The frame is only tinted, while the base shrinks the button image.
		frameImage.color = downColor;
	}
	
	protected override void _mouseUpEffect()
	{
		base._mouseUpEffect ();
		frameImage.color = upColor;
	}
}
