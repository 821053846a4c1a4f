/*
 * Loads an XML resource and assigns its root's child contents, in order, to the UI Text components
 * and then to the legacy GUIText components, making each one bold.
 */
using System.Collections.Generic;
using Dratetix;
using UnityEngine;
using UnityEngine.UI;

public sealed class TextReplacerCN : MonoBehaviour {
	const string XML_ROOT_NAME = "translations";

	public Text[] textList;
	public GUIText[] legacyTextList;
	public string path;

	public void replaceText(string xmlPath) {
		TextAsset file = Resources.Load(xmlPath, typeof(TextAsset)) as TextAsset;
		XNode root = XmlParser.parse(file.text, XML_ROOT_NAME);

		var translations = new List<string>(root.children.Count);
		for (int i = 0; i < root.children.Count; i++) {
			translations.Add(root.children[i].content);
		}

		Resources.UnloadAsset(file);

		for (int i = 0; i < textList.Length; i++) {
			textList[i].text = translations[i];
			textList[i].fontStyle = FontStyle.Bold;
		}

		// Legacy entries continue after the Text entries, so the XML needs at least
		// textList.Length + legacyTextList.Length children: with 3 Text components,
		// legacyTextList[0] gets translations[3].
		int start = textList.Length;
		for (int i = 0; i < legacyTextList.Length; i++) {
			legacyTextList[i].text = translations[start + i];
			legacyTextList[i].fontStyle = FontStyle.Bold;
		}
	}
}
