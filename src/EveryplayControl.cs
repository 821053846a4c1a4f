/*
 * Wraps the Everyplay gameplay recorder. Recording calls act only once the SDK has reported
 * readiness through ReadyForRecording (recordEnabled) and the user setting turnOnRecording, stored
 * in PlayerPrefs as 1 or 0, is on. A beginRecording call made before the SDK is ready is kept as
 * recordPending; when readiness arrives a RecorderReady event is triggered rather than starting
 * recording here. videoRecorded gates replay and the sharing dialog.
 */
using UnityEngine;
using Dratetix;

public class EveryplayControl : PersistentSingleton<EveryplayControl> {

	protected bool initialized = false;
	
	protected bool recordEnabled = false;
	protected bool recording = false;
	protected bool videoRecorded = false;
	
	protected bool recordPending = false;
	
	protected bool turnOnRecording = true;
	
	public bool IsRecording {
		get {
			if (!recordEnabled) {
				return false;
			}
			return Everyplay.IsRecording();
		}
	}
	
	public bool IsPaused {
		get {
			if (!recordEnabled) {
				return false;
			}
			return Everyplay.IsPaused();
		}
	}
	
	public bool VideoRecorded {
		get {
			return videoRecorded;
		}
	}
	
	public bool CanRecord {
		get {
			return recordEnabled && turnOnRecording;
		}
	}
	
	public bool RecordingTurnedOn {
		get {
			return turnOnRecording;
		}
	}
	
	public void initialize() {
		if (!initialized) {
			// The initialized guard keeps this handler from being subscribed more than once.
			Everyplay.ReadyForRecording += onReadyForRecording;
			if (PlayerPrefs.HasKey("turnOnRecording")) {
				// A missing key defaults to on and is written back, so later runs read the stored
				// value.
				turnOnRecording = (PlayerPrefs.GetInt("turnOnRecording") == 1);
			} else {
				turnOnRecording = true;
				PlayerPrefs.SetInt("turnOnRecording", 1);
			}
			initialized = true;
		}
	}
	
	public void beginRecording() {
		if (recordEnabled && turnOnRecording) {
			if (Everyplay.IsRecordingSupported() && !Everyplay.IsRecording()) {
				Everyplay.StartRecording();
				// Cleared at start, so replay and sharing stay off until stopRecording marks a
				// finished clip.
				videoRecorded = false;
			}
		} else {
			// With recording turned off, recordPending is false, so a later ready signal triggers
			// nothing.
			recordPending = turnOnRecording;
		}
	}
	
	public void stopRecording() {
		if (!recordEnabled || !turnOnRecording) {
			return;
		}
		
		if (Everyplay.IsRecording()) {
			Everyplay.StopRecording();
			videoRecorded = true;
		}
	}

	public void pauseRecording () {
		if (!recordEnabled || !turnOnRecording) {
			return;	
		}
		if (Everyplay.IsRecording()) {
			Everyplay.PauseRecording();
		}
	}
	
	public void resumeRecording () {
		if (!recordEnabled || !turnOnRecording) {
			return;	
		}
		if (Everyplay.IsPaused()) {
			Everyplay.ResumeRecording();
		}
	}

	public void play() {
		if (recordEnabled && videoRecorded) {
			Everyplay.PlayLastRecording();
		}
	}
	
	public void showSharingDlg() {
		if (recordEnabled && videoRecorded) {
			Everyplay.ShowSharingModal();
		}
	}
	
	public void turnOff() {
		this.turnOnRecording = false;
		PlayerPrefs.SetInt("turnOnRecording", 0);
	}
	
	public void turnOn() {
		this.turnOnRecording = true;
		PlayerPrefs.SetInt("turnOnRecording", 1);
	}

	public void setMeta(string key, object value) {
		Everyplay.SetMetadata(key, value);
	}
	
	void onReadyForRecording (bool enabled) {
		recordEnabled = enabled;
		// The pending flag is cleared before the event fires, so each pending request raises
		// RecorderReady once.
		if (recordEnabled && turnOnRecording && recordPending) {
			recordPending = false;
			if (MainLogic.Events != null) {
				MainLogic.Events.trigger(EventName.RecorderReady, this, true);
			}
		}
	}
}
