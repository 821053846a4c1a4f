// Stand-in for the Unity engine's drawing, sound, animation and particle components: state only
// (textures, colours, texts, insets, what is playing), so that the game scripts and the host's
// screen can read it. Nothing is rendered or heard. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum FontStyle {
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public enum TextAnchor {
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
		}

		/// <summary>
		/// ReadPixels and Apply have empty bodies in this stub, so the texture never receives any
		/// pixels; in Unity, ReadPixels copies from the screen into the texture and Apply uploads
		/// the change.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) {
		}

		public void Apply() {
		}
	}

	public class Sprite : Object {
	}

	public class Font : Object {
	}

	public class Shader : Object {
	}

	public class Material : Object {
		public Color color = Color.white;
		public Shader shader;
		public Texture mainTexture;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material() {
		}

		public Material(Material source) {
			name = source.name;
			color = source.color;
			shader = source.shader;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetColor(string propertyName, Color value) {
			colors[propertyName] = value;
		}
	}

	public sealed class MaterialPropertyBlock {
		internal Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetColor(string propertyName, Color value) {
			colors[propertyName] = value;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial = new Material();
		[NonSerialized]
		Material ownMaterial;
		[NonSerialized]
		MaterialPropertyBlock block = new MaterialPropertyBlock();

		// Like the engine, the first use of material gives this renderer its own copy.
		public Material material {
			get {
				if(ownMaterial == null) {
					ownMaterial = new Material(sharedMaterial);
					sharedMaterial = ownMaterial;
				}
				return ownMaterial;
			}
			set {
				ownMaterial = value;
				sharedMaterial = value;
			}
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest) {
			dest.colors = new Dictionary<string, Color>(block.colors);
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) {
			block.colors = new Dictionary<string, Color>(properties.colors);
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class TrailRenderer : Renderer {
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5.0f;

		/// <summary>
		/// Only the object's tag and whether it is active are checked here; Unity's Camera.main
		/// also requires the camera component to be enabled.
		/// </summary>
		public static Camera main {
			get {
				foreach(GameObject go in Engine.all()) {
					if(go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null) {
						return go.GetComponent<Camera>();
					}
				}
				return null;
			}
		}

		float unitsPerPixel {
			get { return 2.0f * orthographicSize / Screen.height; }
		}

		public Ray ScreenPointToRay(Vector3 position) {
			Ray ray = new Ray(ScreenToWorldPoint(position), transform.forward);
			ray.fromPointer = true;
			return ray;
		}

		/// <summary>
		/// This stub always maps as an orthographic camera of the given size, while Unity uses the
		/// camera's own projection, which differs for perspective cameras.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Vector3 offset = new Vector3((position.x - Screen.width / 2.0f) * unitsPerPixel, (position.y - Screen.height / 2.0f) * unitsPerPixel, position.z);
			return transform.position + transform.rotation * offset;
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x / unitsPerPixel + Screen.width / 2.0f, local.y / unitsPerPixel + Screen.height / 2.0f, local.z);
		}
	}

	public class GUIElement : Behaviour {
	}

	public class GUITexture : GUIElement {
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		public Texture texture;
	}

	public class GUIText : GUIElement {
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public FontStyle fontStyle;
		public Vector2 pixelOffset;
		public Font font;
	}

	public class AudioClip : Object {
		public float length = 1.0f;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float time;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
		}

		public void Pause() {
			isPlaying = false;
		}

		public void Stop() {
			isPlaying = false;
			time = 0.0f;
		}

		internal void tick() {
			if(isPlaying && clip != null) {
				time += Time.deltaTime;
				if(time >= clip.length) {
					time = loop ? time - clip.length : 0.0f;
					isPlaying = loop;
				}
			}
		}
	}

	public class Animator : Behaviour {
		public string state = "";
		[NonSerialized]
		Dictionary<int, int> integers = new Dictionary<int, int>();

		public static int StringToHash(string name) {
			int hash = 0;
			foreach(char c in name) {
				hash = hash * 31 + c;
			}
			return hash;
		}

		public void Play(string stateName) {
			state = stateName;
		}

		/// <summary>
		/// This stub always returns false, unlike Unity, which returns true while a transition is
		/// running.
		/// </summary>
		public bool IsInTransition(int layerIndex) {
			return false;
		}

		public void SetInteger(int id, int value) {
			integers[id] = value;
		}
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true;
		public float emissionRate;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
		}

		public void Pause() {
			isPlaying = false;
		}

		public void Stop() {
			isPlaying = false;
		}

		public void Clear() {
		}

		/// <summary>
		/// This stub ignores withChildren and reports only the play flag, while in Unity a stopped
		/// system stays alive until its particles die; Clear above likewise removes nothing here.
		/// </summary>
		public bool IsAlive(bool withChildren) {
			return isPlaying;
		}
	}

	public class ParticleEmitter : Component {
		public bool emit;
	}

	public static class GUI {
		static string clicked;
		static string pending;

		/// <summary>The labels of the buttons drawn in the last frame, for the host's screen.</summary>
		public static List<string> labels = new List<string>();
		static List<string> drawing = new List<string>();

		/// <summary>The host clicks the button with this label in the next frame.</summary>
		public static void click(string label) {
			pending = label;
		}

		internal static void begin() {
			clicked = pending;
			pending = null;
			drawing = new List<string>();
		}

		internal static void end() {
			labels = drawing;
			clicked = null;
		}

		// A label drawn again is named LABEL#2, LABEL#3, ... by the order of drawing.
		public static bool Button(Rect position, string text) {
			int seen = drawing.FindAll(l => l == text || l.StartsWith(text + "#")).Count;
			string label = seen == 0 ? text : text + "#" + (seen + 1);
			drawing.Add(label);
			return label == clicked;
		}
	}
}
