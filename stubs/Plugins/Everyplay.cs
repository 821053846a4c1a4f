// Stand-in for the Everyplay recording SDK: recording is supported and ready at once, its state
// is kept, and playing, sharing and the community screen print a line. Not the SDK's code.
using System;

public static class Everyplay {
	public delegate void ReadyForRecordingDelegate(bool enabled);

	static ReadyForRecordingDelegate ready;
	static bool recording;
	static bool paused;

	internal static void reset() {
		ready = null;
		recording = paused = false;
	}

	public static event ReadyForRecordingDelegate ReadyForRecording {
		add {
			ready += value;
			value(true);
		}
		remove { ready -= value; }
	}

	public static bool IsRecordingSupported() {
		return true;
	}

	public static bool IsRecording() {
		return recording;
	}

	public static bool IsPaused() {
		return paused;
	}

	public static void StartRecording() {
		recording = true;
		paused = false;
	}

	public static void StopRecording() {
		recording = false;
		paused = false;
	}

	public static void PauseRecording() {
		paused = true;
	}

	public static void ResumeRecording() {
		paused = false;
	}

	public static void PlayLastRecording() {
		Console.WriteLine("[everyplay] playing the last recording");
	}

	public static void ShowSharingModal() {
		Console.WriteLine("[everyplay] sharing the last recording");
	}

	public static void Show() {
		Console.WriteLine("[everyplay] community screen");
	}

	public static void SetMetadata(string key, object value) {
	}
}
