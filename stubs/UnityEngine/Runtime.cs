// Stand-in for the Unity engine's services that the game scripts call: Time, Application,
// PlayerPrefs (kept in a file), Resources (the data files beside the assemblies and the host's
// placeholder prefabs), Input (set by the host), Screen, Debug, SystemInfo, and the network
// classes WWW (never leaves the machine) and Ping (a real ping). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static float timeScale = 1.0f;
		public static float fixedDeltaTime = 0.02f;

		public static float realtimeSinceStartup {
			// This advances only with the frame times the host passes in, not with the wall clock
			// as in Unity.
			get { return unscaledTime; }
		}

		internal static void advance(float dt) {
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void levelLoaded() {
			timeSinceLevelLoad = 0.0f;
		}

		internal static void reset() {
			deltaTime = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoad = 0.0f;
			timeScale = 1.0f;
		}
	}

	public enum SystemLanguage {
		Chinese,
		English,
		French,
		German,
		Japanese,
		Korean,
		Spanish,
		Unknown
	}

	public static class Application {
		public static int loadedLevel { get; internal set; }

		/// <summary>Set by Quit: the host ends the program.</summary>
		public static bool quitRequested;

		public static bool genuineCheckAvailable {
			get { return true; }
		}

		// This build is not a genuine store build.
		public static bool genuine {
			get { return false; }
		}

		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if(string.IsNullOrEmpty(path)) {
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-player");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath {
			get { return Path.Combine(Path.GetTempPath(), "unity-player"); }
		}

		public static SystemLanguage systemLanguage {
			get {
				CultureInfo culture = CultureInfo.CurrentUICulture;
				switch(culture.TwoLetterISOLanguageName) {
					case "zh": return SystemLanguage.Chinese;
					case "en": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "ja": return SystemLanguage.Japanese;
					case "ko": return SystemLanguage.Korean;
					case "es": return SystemLanguage.Spanish;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		public static void LoadLevel(int index) {
			Engine.requestLevel(index);
		}

		public static void Quit() {
			quitRequested = true;
		}

		public static void OpenURL(string url) {
			// This only prints the address, where Unity opens it in the browser or a matching app.
			Console.WriteLine("[open url] " + url);
		}
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> values;

		static string file {
			get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); }
		}

		internal static void reload() {
			values = null;
		}

		static Dictionary<string, object> all {
			get {
				if(values == null) {
					values = new Dictionary<string, object>();
					if(File.Exists(file)) {
						foreach(string line in File.ReadAllLines(file)) {
							string[] parts = line.Split('\t');
							if(parts.Length != 3) {
								continue;
							}
							if(parts[0] == "i") values[parts[1]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
							else if(parts[0] == "f") values[parts[1]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
							else values[parts[1]] = parts[2];
						}
					}
				}
				return values;
			}
		}

		static void set(string key, object value) {
			all[key] = value;
			// Every change rewrites the whole file at once, where Unity keeps changes in memory
			// until Save or quit.
			Save();
		}

		public static void Save() {
			StringBuilder text = new StringBuilder();
			foreach(KeyValuePair<string, object> pair in all) {
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				text.Append(kind).Append('\t').Append(pair.Key).Append('\t').Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture)).Append('\n');
			}
			File.WriteAllText(file, text.ToString());
		}

		public static bool HasKey(string key) {
			return all.ContainsKey(key);
		}

		public static int GetInt(string key) {
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue) {
			object v;
			return all.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key) {
			return GetFloat(key, 0.0f);
		}

		public static float GetFloat(string key, float defaultValue) {
			object v;
			return all.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetInt(string key, int value) {
			set(key, value);
		}

		public static void SetFloat(string key, float value) {
			set(key, value);
		}
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public static class Resources {
		/// <summary>The placeholder prefabs that the host registers, by path.</summary>
		public static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static Object Load(string path, Type systemTypeInstance) {
			if(systemTypeInstance == typeof(TextAsset)) {
				// Only a .xml file is found, where Unity loads a text asset from any of its
				// supported text extensions.
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
				return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
			}
			GameObject prefab;
			return prefabs.TryGetValue(path, out prefab) ? prefab : null;
		}

		public static void UnloadAsset(Object assetToUnload) {
		}
	}

	public enum KeyCode {
		None,
		Escape,
		Space,
		Return
	}

	public static class Input {
		public static Vector3 mousePosition;
		static bool held;
		static bool down;
		static bool up;
		static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>The host presses the pointer for the next frame.</summary>
		public static void press() {
			held = down = true;
		}

		/// <summary>The host releases the pointer for the next frame.</summary>
		public static void release() {
			held = false;
			up = true;
		}

		/// <summary>The host releases a key for the next frame.</summary>
		public static void keyUp(KeyCode key) {
			keysUp.Add(key);
		}

		/// <summary>The host sets an axis for the next frame.</summary>
		public static void setAxis(string name, float value) {
			axes[name] = value;
		}

		internal static void endFrame() {
			down = up = false;
			keysUp.Clear();
			axes.Clear();
		}

		internal static void reset() {
			endFrame();
			held = false;
			mousePosition = Vector3.zero;
		}

		public static bool GetMouseButtonDown(int button) {
			// Only button 0 is ever reported here, where Unity also reports the other mouse
			// buttons.
			return button == 0 && down;
		}

		public static bool GetMouseButtonUp(int button) {
			return button == 0 && up;
		}

		public static bool GetKeyUp(KeyCode key) {
			return keysUp.Contains(key);
		}

		public static float GetAxis(string axisName) {
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0.0f;
		}
	}

	public static class Screen {
		/// <summary>
		/// These are fixed values, where Unity reports the current window or display size.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Debug {
		public static void Log(object message) {
			Console.Error.WriteLine(message);
		}

		public static void DrawRay(Vector3 start, Vector3 dir) {
		}
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier {
			// This is the machine's name, not the hardware-derived identifier that Unity gives.
			get { return Environment.MachineName; }
		}
	}

	public sealed class WWWForm {
		public Hashtable headers = new Hashtable();
	}

	/// <summary>Never leaves the machine: a request completes at once with an error.</summary>
	public sealed class WWW : IDisposable {
		public WWW(string url, byte[] postData, Hashtable headers) {
		}

		public bool isDone {
			get { return true; }
		}

		public string error {
			get { return "no network in this build"; }
		}

		public string text {
			get { return ""; }
		}

		public void Dispose() {
		}
	}

	/// <summary>A real ping of the address; isDone once it has answered. A bad address never answers.</summary>
	public sealed class Ping {
		Task<System.Net.NetworkInformation.PingReply> reply;

		public Ping(string address) {
			try {
				reply = new System.Net.NetworkInformation.Ping().SendPingAsync(address, 5000);
			}
			catch(ArgumentException) {
				reply = null;
			}
		}

		public bool isDone {
			get { return reply != null && reply.IsCompleted && !reply.IsFaulted && reply.Result.Status == System.Net.NetworkInformation.IPStatus.Success; }
		}

		public int time {
			get { return isDone ? (int)reply.Result.RoundtripTime : -1; }
		}
	}
}
