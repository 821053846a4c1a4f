/*
 * Test scene behaviour: Start loads box descriptions from the box_desc XML resource, and two
 * on-screen buttons reset the assigned SuperBox and apply the first or third description.
 */
using UnityEngine;
using System.Collections.Generic;
using Dratetix;

public class SuperBoxTest : MonoBehaviour {
	
	public SuperBox superBox;

	protected List<BoxDesc> boxTypes;

	void Start () {
		TextAsset asset = Resources.Load("box_desc", typeof(TextAsset)) as TextAsset;
		XNode root = XmlParser.parse(asset.text, "boxes");
		boxTypes = new List<BoxDesc>();
		foreach (XNode node in root.children) {
			boxTypes.Add(new BoxDesc(node));
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI() {
		if (GUI.Button(new Rect(10, 10, 100, 30), "Slide")) {
			superBox.reset();
			// The Jump button's index 2 needs at least three descriptions in the resource.
			superBox.modify(boxTypes[0]);
		} else if (GUI.Button(new Rect(110, 10, 100, 30), "Jump")) {
			superBox.reset();
			superBox.modify(boxTypes[2]);
		}
	}
}
