/*
 * Drives the engine from typed commands. The constructor resets the engine and loads a level
 * through Scenes.build. run splits a line into words, and command turns them into pointer, drag,
 * key, contact or wait input, advancing the engine in steps of 1/60 s through wait. screen then
 * reports the visible texts, open dialogs and clickable names. click and screen share the
 * clickable and hidden tests, so click refuses the same masked, disabled or off-screen objects
 * that screen leaves out of its button list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine host's part: loads a scene, runs frames of 1/60 s and turns typed commands into
/// pointer, key and contact input; prints the screen as text.
/// </summary>
public class Player {
	/// <summary>
	/// One simulated frame in seconds; wait turns a duration into a count of these, so 0.5 s rounds
	/// to 30 steps.
	/// </summary>
	public const float frame = 1.0f / 60.0f;

	public Player(int level) {
		// The engine is reset and Scenes.build is set as the scene builder before loadLevel runs,
		// so the level loads with that builder already in place.
		Engine.reset();
		Engine.sceneBuilder = Scenes.build;
		Engine.loadLevel(level);
	}

	public static int Main(string[] args) {
		// With no argument the title, level 0, is loaded; int.Parse throws on a non-number, which
		// ends the program before any command runs.
		int level = args.Length > 0 ? int.Parse(args[0]) : 0;
		Player player = new Player(level);
		// Three seconds, 180 frames, run before the first prompt, and the screen after them is
		// printed.
		Console.WriteLine(player.run("wait 3"));
		string line;
		// The loop stops at end of input, on a quit request from the game, or on a line that is
		// just quit once trimmed.
		while(!Application.quitRequested && (line = Console.ReadLine()) != null) {
			if(line.Trim() == "quit") {
				break;
			}
			Console.WriteLine(player.run(line));
		}
		return 0;
	}

	public void wait(float seconds) {
		// The bound is recomputed on every pass, and a quit request stops the stepping early; a
		// duration under half a frame rounds to 0 steps, so wait 0.008 does nothing.
		for(int i = 0; i < Mathf.RoundToInt(seconds / frame) && !Application.quitRequested; ++i) {
			Engine.step(frame);
		}
	}

	// Of the objects with this name, the one nearest to the other party of a contact.
	GameObject nearest(string name, GameObject to) {
		GameObject best = null;
		foreach(GameObject go in Engine.all()) {
			// With to null only the first active match is kept, because the distance test needs
			// both ends; otherwise a later match replaces best only when strictly closer, so ties
			// keep the earlier one.
			if(go.name == name && go.activeInHierarchy && (best == null || to != null && Vector3.Distance(go.transform.position, to.transform.position) < Vector3.Distance(best.transform.position, to.transform.position))) {
				best = go;
			}
		}
		return best;
	}

	/// <summary>Runs one command line and returns what the player prints.</summary>
	public string run(string line) {
		// Only spaces separate words, and empty entries are dropped, so runs of spaces are
		// harmless but a tab stays inside a word.
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0) {
			// A blank line neither steps the engine nor prints the screen.
			return "";
		}
		try {
			string error = command(words);
			// A usage or lookup message is returned instead of the screen; success returns null
			// and falls through to screen.
			if(error != null) {
				return error;
			}
		}
		catch(Exception e) {
			// Any exception from a command or its frames is reported with its full text, and the
			// screen is not printed.
			return "error: " + e;
		}
		return screen();
	}

	string command(string[] w) {
		switch(w[0]) {
			case "click":
				if(w.Length < 2) return "usage: click NAME";
				return click(w[1]);
			case "press":
				// A plain press at the screen's centre with no pointer target; the button stays
				// down until a release command.
				Engine.pointerTarget = null;
				Input.mousePosition = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0);
				Input.press();
				wait(frame);
				return null;
			case "release":
				Input.release();
				wait(frame);
				return null;
			case "drag":
				float dx, dy;
				if(w.Length < 3 || !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dx) || !float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dy)) return "usage: drag DX DY";
				// The pointer moves by the raw delta in pixels while the mouse axes get a tenth of
				// it: drag 50 -20 sets Mouse X to 5 and Mouse Y to -2, and Engine.drag receives
				// (50, -20).
				Input.mousePosition += new Vector3(dx, dy, 0);
				Input.setAxis("Mouse X", dx * 0.1f);
				Input.setAxis("Mouse Y", dy * 0.1f);
				Engine.drag(new Vector2(dx, dy));
				wait(frame);
				return null;
			case "key":
				// Only escape is accepted, sent as a key-up and followed by one frame.
				if(w.Length < 2 || w[1] != "escape") return "usage: key escape";
				Input.keyUp(KeyCode.Escape);
				wait(frame);
				return null;
			case "touch":
			case "enter":
			case "leave":
				if(w.Length < 3) return "usage: " + w[0] + " A B";
				// The second object is the one named w[2] nearest to the first, so among several
				// copies the contact goes to the closest; when both are missing, only the first
				// name is reported.
				GameObject a = GameObject.Find(w[1]), b = nearest(w[2], a);
				if(a == null || b == null) return "no object named " + (a == null ? w[1] : w[2]);
				// touch and enter both start a contact; only leave ends one.
				Engine.contact(a, b, w[0] != "leave");
				wait(frame);
				return null;
			case "wait":
				float s;
				if(w.Length < 2 || !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s)) return "usage: wait SECONDS";
				wait(s);
				return null;
			case "show":
				return null;
			default:
				return "unknown command: " + w[0] + " (click, press, drag, release, key, touch, enter, leave, wait, show, quit)";
		}
	}

	string click(string name) {
		// A name among the immediate-mode GUI labels wins over an object of the same name, and it
		// gets two frames instead of a press and a release.
		if(GUI.labels.Contains(name)) {
			GUI.click(name);
			wait(2 * frame);
			return null;
		}
		GameObject target = GameObject.Find(name);
		if(target == null || !clickable(target) || hidden(target)) {
			return "nothing to click named " + name;
		}
		// The target is set before the press and cleared after the release, so it covers exactly
		// those two frames.
		Engine.pointerTarget = target;
		GUITexture texture = target.GetComponent<GUITexture>();
		Camera cam = Camera.main;
		if(texture != null) {
			// A legacy texture is hit at its inset's centre, so the builder's (0, 0, 100, 50)
			// gives (50, 25); a collider object is hit at its projected position, and anything
			// else keeps the previous pointer position.
			Input.mousePosition = new Vector3(texture.pixelInset.x + texture.pixelInset.width / 2, texture.pixelInset.y + texture.pixelInset.height / 2, 0);
		}
		else if(cam != null && target.GetComponent<Collider>() != null) {
			Input.mousePosition = cam.WorldToScreenPoint(target.transform.position);
		}
		Input.press();
		wait(frame);
		Input.release();
		wait(frame);
		Engine.pointerTarget = null;
		return null;
	}

	static bool clickable(GameObject go) {
		// The title's loading masks cover the whole screen.
		foreach(string mask in new[] { "initMask", "secondMask" }) {
			GameObject cover = GameObject.Find(mask);
			// Only uGUI objects are masked; objects without a RectTransform stay clickable while a
			// mask exists.
			if(cover != null && go.transform is RectTransform && !go.transform.IsChildOf(cover.transform)) {
				return false;
			}
		}
		Button button = go.GetComponent<Button>();
		if(button != null) {
			// A uGUI Button counts only while enabled and interactable, and the legacy component
			// checks below are skipped for it.
			return button.enabled && button.interactable;
		}
		return go.GetComponent<GUIButton>() != null || go.GetComponent<ObjectButton>() != null;
	}

	// A user interface placed beyond the screen's edge, as closed dialogs and panels are: uGUI in
	// pixels, legacy GUI in viewport coordinates (0 to 1).
	static bool hidden(GameObject go) {
		Vector3 viewport = go.transform.position;
		// For example, a legacy element at (1.2, 0.5) lies right of the screen and counts as
		// hidden.
		if(go.GetComponent<GUIElement>() != null && (viewport.x < 0 || viewport.x > 1 || viewport.y < 0 || viewport.y > 1)) {
			return true;
		}
		// The walk starts at the object itself and climbs every parent, so a panel slid off screen
		// also hides its children, such as the hat screen placed at -2 × Screen.height.
		for(Transform t = go.transform; t != null; t = t.parent) {
			if(t is RectTransform && (Mathf.Abs(t.position.x) >= Screen.width || Mathf.Abs(t.position.y) >= Screen.height)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>The screen: open dialogs, then each active text and button by name.</summary>
	public string screen() {
		StringBuilder texts = new StringBuilder();
		List<string> buttons = new List<string>();
		foreach(GameObject go in Engine.all()) {
			if(!go.activeInHierarchy || hidden(go)) {
				continue;
			}
			ConfirmDialog dlg = go.GetComponent<ConfirmDialog>();
			if(dlg != null) {
				texts.Append("[dialog ").Append(go.name).Append("]\n");
			}
			Text text = go.GetComponent<Text>();
			if(text != null && text.enabled && text.text.Length > 0) {
				// Line breaks become " / ", so each text stays on one output line.
				texts.Append(go.name).Append(": ").Append(text.text.Replace("\n", " / ")).Append('\n');
			}
			GUIText guiText = go.GetComponent<GUIText>();
			if(guiText != null && guiText.enabled && guiText.text.Length > 0) {
				texts.Append(go.name).Append(": ").Append(guiText.text.Replace("\n", " / ")).Append('\n');
			}
			if(clickable(go)) {
				buttons.Add(go.name);
			}
		}
		// GUI labels come last, after the object buttons; with none at all the line still reads
		// "buttons: ".
		buttons.AddRange(GUI.labels);
		return texts.ToString() + "buttons: " + string.Join(", ", buttons);
	}
}
