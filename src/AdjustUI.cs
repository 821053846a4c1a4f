/*
 * Rescales GUITexture and GUIText layouts made for a 1024x768 reference screen to the real screen.
 * The scale follows screen height only, and wider screens get a horizontal offset that centers the
 * 4:3 area. Each public method computes the shared scale and offset on first use, so callers need
 * no set-up call.
 */
using UnityEngine;

public class AdjustUI
{
	private static float guiScale = 1.0f;
	private static float xOffset;
	
	private static Rect tempInset;
	private static Vector2 tempOffset;
	
	private static bool initialized = false;
	
	
	
	public static void initialize()
	{
		// Increased GUI Scaling
		// If we consider the game possibly adapt screen of different ratio, we might need an approach relatively modular.
		// http://answers.unity3d.com/questions/218478/using-floats-for-guitexturepixelinset-and-gui-matr.html
		
		float refW = 1024, refH = 768;
		float refRatio = refW / refH;

        guiScale = Screen.height / refH;
		// Example: on 1920x1080, guiScale is 1080 / 768 = 1.40625 and xOffset is (1920 - 1440) / 2
		// = 240.
		xOffset = (Screen.width - Screen.height * refRatio) / 2;
		
		tempInset = new Rect();
		tempOffset = new Vector2();
		
		initialized = true;
	}
	
	// For normal GUITexture instance.
	public static void adjust(GUITexture image)
	{
		if(!initialized) initialize();
		
		tempInset = image.pixelInset;
		
		// Each call multiplies the object's current values, so adjusting the same object twice
		// compounds the scale.
		tempInset.x = tempInset.x * guiScale + xOffset;
		tempInset.y *= guiScale;
		
		tempInset.width *= guiScale;
		tempInset.height *= guiScale;
		
		image.pixelInset = tempInset;
	}
	
	// For normal GUIText instance.
	public static void adjust(GUIText text)
	{
		if(!initialized) initialize();
		
		text.fontSize = (int)(text.fontSize * guiScale);
		
		tempOffset = text.pixelOffset;
		
		tempOffset.x = tempOffset.x * guiScale + xOffset;
		tempOffset.y *= guiScale;
		
		text.pixelOffset = tempOffset;
	}
	
	// For GUIButton.
	public static void uniformAdjust(GUITexture image)		
	{
		if(!initialized) initialize();
		
		tempInset = image.pixelInset;
		
		tempInset.width *= guiScale;
		tempInset.height *= guiScale;
		
		// Centers the scaled rect on the object's own position, so the button keeps its anchor
		// while growing.
		tempInset.x = -tempInset.width / 2;
		tempInset.y = -tempInset.height / 2;
		
		image.pixelInset = tempInset;
	}
	
	public static void uniformAdjust(GUIText text)
	{
		if(!initialized) initialize();
		
		text.fontSize = (int)(text.fontSize * guiScale);
	}
}
