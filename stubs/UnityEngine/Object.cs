// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): only the members that the game scripts call. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName = "";
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		static bool isNull(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static implicit operator bool(Object o) {
			return !isNull(o);
		}

		public static bool operator ==(Object a, Object b) {
			if(isNull(a) || isNull(b)) {
				return isNull(a) && isNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		/// <summary>
		/// This stub returns the bare name, while Unity's ToString adds the type in parentheses.
		/// </summary>
		public override string ToString() {
			return name;
		}

		public static void Destroy(Object o) {
			Engine.destroy(o);
		}

		/// <summary>
		/// This stub marks the root of the given object's hierarchy, while Unity only accepts root
		/// objects or their components and warns for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			if(go != null) {
				go.transform.root.gameObject.keep = true;
			}
		}

		public static Object FindObjectOfType(Type t) {
			foreach(GameObject go in Engine.all()) {
				if(!go.activeInHierarchy) {
					continue;
				}
				if(t.IsInstanceOfType(go)) {
					return go;
				}
				foreach(Component c in go.components) {
					if(t.IsInstanceOfType(c)) {
						return c;
					}
				}
			}
			return null;
		}

		public static Object Instantiate(Object original) {
			return Engine.instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.instantiate(original, position, rotation);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) {
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		/// <summary>
		/// The type is ignored here, so adding a component adds no required component, unlike
		/// Unity.
		/// </summary>
		public RequireComponent(Type t) {
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool isAsset;
		internal bool keep;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			components.Add(new Transform { gameObject = this });
			Engine.objects.Add(this);
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return activeFlag; }
		}

		public bool activeInHierarchy {
			get { return activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active {
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value) {
			if(value == activeFlag) {
				return;
			}
			bool was = activeInHierarchy;
			activeFlag = value;
			if(was != activeInHierarchy) {
				Engine.activationChanged(this, !was);
			}
		}

		public Component AddComponent(Type t) {
			Component c = (Component)Activator.CreateInstance(t);
			c.gameObject = this;
			if(c is Transform) {
				Transform old = transform;
				((Transform)c).copyFrom(old);
				components[0] = c;
				old.gameObject = null;
				return c;
			}
			components.Add(c);
			Engine.componentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type t) {
			foreach(Component c in components) {
				if(t.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() {
			return (T)(object)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>() {
			List<T> result = new List<T>();
			foreach(Component c in components) {
				if(c is T && !c.destroyed) {
					result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		public T[] GetComponentsInChildren<T>() {
			List<T> result = new List<T>();
			collect(this, result);
			return result.ToArray();
		}

		static void collect<T>(GameObject go, List<T> result) {
			if(!go.activeInHierarchy) {
				return;
			}
			result.AddRange(go.GetComponents<T>());
			foreach(Transform child in go.transform.children) {
				collect(child.gameObject, result);
			}
		}

		public void SendMessage(string methodName) {
			SendMessage(methodName, null);
		}

		public void SendMessage(string methodName, object value) {
			foreach(Component c in components.ToArray()) {
				if(c is MonoBehaviour) {
					Engine.call(c, methodName, value);
				}
			}
		}

		public void BroadcastMessage(string methodName) {
			if(!activeInHierarchy) {
				return;
			}
			SendMessage(methodName);
			foreach(Transform child in transform.children.ToArray()) {
				child.gameObject.BroadcastMessage(methodName);
			}
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		/// <summary>
		/// This stub matches only the whole name, while Unity's Find also accepts a path through
		/// the hierarchy separated by '/'.
		/// </summary>
		public static GameObject Find(string name) {
			foreach(GameObject go in Engine.all()) {
				if(go.name == name && go.activeInHierarchy) {
					return go;
				}
			}
			return null;
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject {
			get { return owner; }
			internal set { owner = value; }
		}

		public Transform transform {
			get { return owner.transform; }
		}

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag {
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public T GetComponent<T>() {
			return owner.GetComponent<T>();
		}

		public Component GetComponent(Type t) {
			return owner.GetComponent(t);
		}

		public T[] GetComponents<T>() {
			return owner.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return owner.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName, object value) {
			owner.SendMessage(methodName, value);
		}

		public void BroadcastMessage(string methodName) {
			owner.BroadcastMessage(methodName);
		}

		public Renderer renderer { get { return owner.renderer; } }
		public GUITexture guiTexture { get { return owner.guiTexture; } }
		public GUIText guiText { get { return owner.guiText; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Behaviour : Component {
		bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if(value != enabledFlag) {
					enabledFlag = value;
					Engine.enabledChanged(this);
				}
			}
		}

		internal void setEnabledSilently(bool value) {
			enabledFlag = value;
		}

		public bool isActiveAndEnabled {
			get { return enabledFlag && gameObject.activeInHierarchy; }
		}
	}

	public class YieldInstruction {
	}

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal object waitFor;
		internal int frame;
		internal float resumeAt;
		internal bool done;
		internal MonoBehaviour owner;
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine co = new Coroutine { routine = routine, owner = this };
			coroutines.Add(co);
			Engine.advance(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = Engine.findMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { null }));
		}

		public void StopAllCoroutines() {
			foreach(Coroutine co in coroutines) {
				co.done = true;
			}
			coroutines.Clear();
		}

		public static void print(object message) {
			Debug.Log(message);
		}
	}
}
