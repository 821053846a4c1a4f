/*
 * Test scene singleton that owns an EventManager and the box descriptions read from the box_desc
 * resource. Awake registers this as the instance and initializes it, so the static Events property
 * and boxTypes are ready before Start applies the third description to the SuperBox. OnGUI buttons
 * reset and modify the box, make it jump, push the cat rigidbody right or up, or trigger
 * KittySlideBegin.
 */
using UnityEngine;
using System.Collections.Generic;
using Dratetix;

public class TestControl: SingletonBase<TestControl> {

	public static EventManager Events { 
		get {
			// Reads the instance field directly, so this throws if used before Awake has run.
			return TestControl.instance.eventMngr;
		}
	}

	public SuperBox superBox;
	public Rigidbody cat;
	
	protected List<BoxDesc> boxTypes;
	
	private bool initialized = false;
	private EventManager eventMngr = null;
	
	void Awake() {
		// Set here rather than through Instance, so an existing scene object becomes the singleton
		// before anything reads Events.
		TestControl.instance = this;
		initialize();
	}
	
	void Start () {
		superBox.reset();
		superBox.modify(boxTypes[2]);
	}
	
	void OnGUI() {
		if (GUI.Button(new Rect(10, 10, 100, 30), "Slide")) {
			superBox.reset();
			superBox.modify(boxTypes[0]);
		} else if (GUI.Button(new Rect(110, 10, 100, 30), "Jump")) {
			superBox.reset();
			superBox.modify(boxTypes[2]);
		} else if (GUI.Button(new Rect(250, 10, 100, 30), "Hop")) {
			superBox.jump();
		} else if (GUI.Button(new Rect(350, 10, 100, 30), "Dash")) {
			// VelocityChange adds 5 units per second of speed at once, ignoring mass.
			cat.AddForce(Vector3.right * 5, ForceMode.VelocityChange);
		} else if (GUI.Button(new Rect(450, 10, 100, 30), "Jump")) {
			cat.AddForce(Vector3.up * 10, ForceMode.VelocityChange);
		} else if (GUI.Button(new Rect(550, 10, 100, 30), "Slide")) {
			eventMngr.trigger(EventName.KittySlideBegin, this, this);
		} 
	}
	
	private void initialize() {
		if (!initialized) {
			this.eventMngr = new EventManager();
			
			this.readBoxDesc("box_desc");
			
			initialized = true;
		}
	}
	
	private void readBoxDesc(string path) {
		TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		XNode root = XmlParser.parse(asset.text, "boxes");
		boxTypes = new List<BoxDesc>();
		foreach (XNode node in root.children) {
			boxTypes.Add(new BoxDesc(node));
		}
	}
}
