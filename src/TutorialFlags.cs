using UnityEngine;

// I utilized bitwise operation for field display.
public static class TutorialFlags
{
	/// <summary>
	/// Bit flags kept together in the "TutorialFlags" player pref.
	/// </summary>
	public static readonly int TUT_SHOW_INTRO = 0x1;
	public static readonly int TUT_SHOW_SLIDE = 0x2;
	public static readonly int TUT_SHOW_JUMP  = 0x4;
	public static readonly int TUT_RETRY_LAST = 0x8;
	
	/// <summary>
	/// First run turns on intro, slide and jump (0x7); RETRY_LAST starts off. An existing value is
	/// kept.
	/// </summary>
	public static void Start()
	{
		if(!PlayerPrefs.HasKey("TutorialFlags"))
			PlayerPrefs.SetInt("TutorialFlags", 0x7);
	}

	// Clear all fields.
	public static void clearFields()
	{
		PlayerPrefs.SetInt("TutorialFlags", 0);
	}
	
	// Check whether specified field are on and return it's state.
	public static bool getField(int fieldOfInterest)
	{
		// True if any of the given bits is set.
		return ((PlayerPrefs.GetInt("TutorialFlags") & fieldOfInterest) != 0);
	}
	
	// Set/Reset fields.
	public static void setFieldT(int fieldOfInterest)
	{
		PlayerPrefs.SetInt( "TutorialFlags", (PlayerPrefs.GetInt("TutorialFlags") | fieldOfInterest) );
	}
	
	public static void setFieldF(int fieldOfInterest)
	{
		PlayerPrefs.SetInt( "TutorialFlags", (PlayerPrefs.GetInt("TutorialFlags") & ~fieldOfInterest) );
	}
	
	// Toggle fields.
	public static void toggleField(int fieldOfInterest)
	{
		PlayerPrefs.SetInt( "TutorialFlags", (PlayerPrefs.GetInt("TutorialFlags") ^ fieldOfInterest) );
	}
}
