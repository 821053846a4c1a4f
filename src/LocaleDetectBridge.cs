/*
 * Reports whether the device's system language, as read from Unity's Application.systemLanguage,
 * is Chinese.
 */
using UnityEngine;

public sealed class LocaleDetectBridge : MonoBehaviour
{
	public static bool isChinese()
	{
		return Application.systemLanguage == SystemLanguage.Chinese;
	}
}
