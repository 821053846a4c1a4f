/*
 * Shows a cat-unlock picture with a label when a KittyUnlocked event arrives, holds it for
 * displayTime, then fades both to clear. initialize must run before anything else, because it
 * creates the two GUITexture children and the fade animation that reset, Update and the handler
 * use. setEventHandlers subscribes to whichever event bus exists, title or game session. Update
 * runs two phases in order: a hold timer, then the fade.
 */
using UnityEngine;
using Dratetix;

public class CatUnlockPrompt : PersistentSingleton<CatUnlockPrompt> {

	public Texture[] images;
	public Texture labelImg;

	public float displayTime = 1f;
	public float fadeTime = 0.5f;

	private bool initialized;

	protected GUITexture img;
	protected GUITexture label;

	/// <summary>
	/// Half-grey at half alpha is the starting tint of both textures and the start value of the
	/// fade.
	/// </summary>
	protected static Color normalColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	
	protected bool registeredSessionEvents;
	protected bool registeredTitleEvents;
	protected bool showingPrompt;
	protected bool fadingPrompt;
	protected ParamAnimation<Color> fadeAnim;
	private float ticks;

	/// <summary>
	/// Guarded by initialized, so repeated calls do not add a second set of child objects.
	/// </summary>
	public void initialize() {
		if(!initialized) {
			attachGUITextures();
			fadeAnim = new ParamAnimation<Color>(normalColor, Color.clear, 
			                                         fadeTime, new LinearColorAnimator());
			initialized = true;
		}
	}

	/// <summary>
	/// The title bus wins when both exist, so the handler is registered on only one bus.
	/// </summary>
	public void setEventHandlers() {
		if(TitleControl.Events != null) {
			registerTitleEvents();
		} else if(MainLogic.Events != null) {
			registerGameSessionEvents();
		}
	}
	
	public void reset() {
		img.color = normalColor;
		img.gameObject.SetActive(false);

		label.color = normalColor;
		label.gameObject.SetActive(false);

		showingPrompt = false;
		fadingPrompt = false;
	}
	
	private void Update() {
		if(showingPrompt) {
			ticks += Time.deltaTime;
			// Once the hold time elapses, control passes to the fade branch on the next frame.
			if(ticks >= displayTime) {
				showingPrompt = false;
				fadingPrompt = true;
			}
		} else if(fadingPrompt) {
			fadeAnim.progress(Time.deltaTime);
			img.color = fadeAnim.CurrentValue;
			label.color = fadeAnim.CurrentValue;
			if(fadeAnim.Completed) {
				fadingPrompt = false;
			}
		}
	}
	
	private void attachGUITextures() {
		GameObject imgObj = new GameObject();
		imgObj.transform.parent = gameObject.transform;
		// The image sits at z 4 and the label at z 5, so the label is layered over the image. A
		// scale with zero x and y leaves pixelInset alone to set each texture's on-screen size.
		imgObj.transform.position = Vector3.forward * 4;
		imgObj.transform.localScale = Vector3.forward;
		img = imgObj.AddComponent<GUITexture>();
		img.pixelInset = new Rect(412, 320, 200, 200);
		img.texture = images[0];
		AdjustUI.adjust(img);

		GameObject labelObj = new GameObject();
		labelObj.transform.parent = gameObject.transform;
		labelObj.transform.position = Vector3.forward * 5;
		labelObj.transform.localScale = Vector3.forward;	
		label = labelObj.AddComponent<GUITexture>();
		label.pixelInset = new Rect(384, 280, 256, 63);
		label.texture = labelImg;
		AdjustUI.adjust(label);

		imgObj.SetActive(false);
		labelObj.SetActive(false);
	}
	
	private void registerGameSessionEvents() {
		MainLogic.Events.register(EventName.KittyUnlocked, onCatUnlocked);
		registeredSessionEvents = true;
	}
	
	private void unregisterGameSessionEvents() {
		MainLogic.Events.unregister(EventName.KittyUnlocked, onCatUnlocked);
		registeredSessionEvents = false;
	}
	
	private void registerTitleEvents() {
		TitleControl.Events.register(EventName.KittyUnlocked, onCatUnlocked);
		registeredTitleEvents = true;
	}
	
	private void unregisterTitleEvents() {
		TitleControl.Events.unregister(EventName.KittyUnlocked, onCatUnlocked);
		registeredTitleEvents = false;
	}
	
	private void onCatUnlocked(object sender, object args) {
		KittyDesc desc = args as KittyDesc;
		// Indexes below 2 keep whichever texture is already set. Index 3, for example, shows
		// images[1].
		if(desc.index >= 2) {
			img.texture = images[desc.index - 2];
		}

		img.color = normalColor;
		img.gameObject.SetActive(true);

		label.color = normalColor;
		label.gameObject.SetActive(true);

		// The fade is rewound so that a second unlock during a fade restarts from normalColor.
		fadeAnim.reset();
		ticks = 0;
		showingPrompt = true;
	}
}
