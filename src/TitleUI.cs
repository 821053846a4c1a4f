/*
 * Resizes legacy GUITexture and GUIText elements once in Start through AdjustUI, using adjust for
 * the images and texts arrays and uniformAdjust for the uniform arrays.
 */
using UnityEngine;
using Dratetix;

public class TitleUI : MonoBehaviour {
	public GUITexture[] images;
	public GUITexture[] uniformImages;
	public GUIText[] texts;
	public GUIText[] uniformTexts;
	
	void Start () 
	{
		foreach(GUITexture img in images)
		{
			AdjustUI.adjust(img);
		}
		foreach(GUIText text in texts)
		{
			AdjustUI.adjust(text);
		}

		foreach(GUITexture img in uniformImages)
		{
			AdjustUI.uniformAdjust(img);
		}
		foreach(GUIText text in uniformTexts)
		{
			AdjustUI.uniformAdjust(text);
		}
	}
}
