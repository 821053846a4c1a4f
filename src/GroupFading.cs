/*
 * Fades a group of images and texts between two colors and moves the group between an on-screen
 * and an off-screen position. The title control's event for entering or leaving the accessory
 * config starts the fade-out, chosen by forTitleUI, and fadeIn is public for other callers. When a
 * fade finishes, Update raises GroupInPosition with the group as both sender and argument.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class GroupFading : MonoBehaviour {
	#region Instance veriables

	public RectTransform rectTr;
	public float fadeTime = 0.5f;
	public bool forTitleUI = true;
	
	public Vector3 inPos;
	public Vector3 outPos;

	public Color inColor;
	public Color outColor;
	
	public Image[] sprites;
	public Text[] texts;
	

	protected bool fading;
	protected bool fadingOut = false;
	protected ParamAnimation<Color> fadeAnim;
	private Color tempColor;
	#endregion

	#region Unity lifecycle

	void Awake() {
		if (rectTr == null) {
			rectTr = this.gameObject.GetComponent<RectTransform>();
		}
		
		// Positions are set as fractions of the screen and converted to pixels once here; e.g. 0.5
		// on a 1920-wide screen becomes 960.
		inPos.x *= Screen.width;
		inPos.y *= Screen.height;
		
		outPos.x *= Screen.width;
		outPos.y *= Screen.height;
	}
	
	void Start () {
		if (forTitleUI) {
			TitleControl.Events.register(EventName.ToAccessoryConfigBegin, fadeOut);
		} else {
			TitleControl.Events.register(EventName.FromAccessoryConfigBegin, fadeOut);
		}
		
		fadeAnim = new ParamAnimation<Color>(inColor, outColor, fadeTime, new LinearColorAnimator());
		
	}
	
	void Update () {
		if (fading) {
			tempColor = fadeAnim.progress(Time.deltaTime);
			for (int i = 0; i < sprites.Length; ++i) {
				sprites[i].color = tempColor;
			}
			for (int i = 0; i < texts.Length; ++i) {
				texts[i].color = tempColor;
			}
			if (fadeAnim.Completed) {
				fading = false;
				if (fadingOut) {
					// The group is moved off only once it is fully faded, while fadeIn moves it
					// back before its fade starts so it appears in place.
					rectTr.position = outPos;
				}
				TitleControl.Events.trigger(EventName.GroupInPosition, this, this);
			}
		}
	}
	
	#endregion
	
	#region Public
	
	public void fadeOut(object sender, object args) {
		fading = true;
		fadingOut = true;
		fadeAnim.reset(inColor, outColor, fadeTime);
	}
	
	public void fadeIn(object sender, object args) {
		fading = true;
		fadingOut = false;
		fadeAnim.reset(outColor, inColor, fadeTime);
		
		rectTr.position = inPos;
	}
	
	#endregion
}
