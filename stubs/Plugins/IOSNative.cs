// Stand-in for the iOS Native plug-in's share call: prints what would be shared. Not the plug-in's code.
using System;
using UnityEngine;

public class IOSSocialManager {
	public static IOSSocialManager instance = new IOSSocialManager();

	public void ShareMedia(string text, Texture2D texture) {
		Console.WriteLine("[share] " + text);
	}
}
