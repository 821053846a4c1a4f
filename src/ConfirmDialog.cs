/*
 * A dialog that shows itself by moving its RectTransform between an on-screen and an off-screen
 * position. It listens for shared OK and Cancel events and reacts only when the event's argument
 * equals its own dlgId. Confirmed records the last answer for the caller to read after the dialog
 * hides. The user fields are plain storage for callers.
 */
using UnityEngine;
using Dratetix;

public class ConfirmDialog : MonoBehaviour {
	
	protected bool initialized;

	protected bool confirmed;
	public bool Confirmed {
		get {
			return confirmed;
		}
	}
	
	protected bool inModel;
	public bool InModal {
		get {
			return inModel;
		}
	}

	public RectTransform rectTr;
	public int dlgId;
	public bool userFlag;
	public int userInteger;
	public float userFloat;
	public string userString;
	public Vector3 inPos;
	public Vector3 outPos;
	protected System.Text.StringBuilder builder;
	
	private void Awake() {
		if(rectTr == null){
			rectTr = gameObject.GetComponent<RectTransform>();
		}

		// Positions are entered as screen fractions and turned into pixels once here. For example,
		// x 0.5 on a 1024-wide screen becomes 512. Calling Awake again would scale them twice.
		inPos.x *= Screen.width;
		inPos.y *= Screen.height;
		outPos.x *= Screen.width;
		outPos.y *= Screen.height;
	}

	private void Start() {
		if(!initialized) {
			initialize();
		}
		// Every dialog starts hidden, even if doModal was called earlier.
		hide();
	}
	
	public void doModal() {
		rectTr.localPosition = inPos;
		inModel = true;
	}
	
	public void hide() {
		rectTr.localPosition = outPos;
		inModel = false;
	}

	/// <summary>
	/// Title events win when both buses exist. Subclasses may override initialize to register more
	/// handlers.
	/// </summary>
	protected virtual void initialize() {
		if(TitleControl.Events != null) {
			TitleControl.Events.register(EventName.ConfirmDialogOK, onConfirm);
			TitleControl.Events.register(EventName.ConfirmDialogCancel, onCancel);
		} else if(MainLogic.Events != null) {
			MainLogic.Events.register(EventName.ConfirmDialogOK, onConfirm);
			MainLogic.Events.register(EventName.ConfirmDialogCancel, onCancel);
		}
		initialized = true;
	}
	
	protected void onConfirm(object sender, object args) {
		// The argument is unboxed as an int id, so several dialogs can share the same two events.
		if((int)args == dlgId) {
			confirmed = true;
			hide();
		}	
	}
	
	protected void onCancel(object sender, object args) {
		if((int)args == dlgId) {
			confirmed = false;
			hide();
		}	
	}
}
