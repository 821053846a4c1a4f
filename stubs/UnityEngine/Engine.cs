// Stand-in for the Unity engine's runtime: the frame loop (Start, FixedUpdate, Update, coroutines,
// LateUpdate, OnGUI), object activation and destruction, Instantiate, scene loading, and the
// calls through which a host (the player, the tests) builds scenes, runs frames and reports
// contacts and pointer input. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		static List<Object> pendingDestroy = new List<Object>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static bool loading;
		static int pendingLevel = -1;
		static float fixedTime;
		static GameObject pressedTarget;

		/// <summary>Builds scene i: the host's part, called by Application.LoadLevel.</summary>
		public static Action<int> sceneBuilder;

		/// <summary>The object that the pointer is on, set by the host.</summary>
		public static GameObject pointerTarget;

		public static int frameCount { get; private set; }

		/// <summary>Forgets every object and all engine state: a fresh process.</summary>
		public static void reset() {
			foreach(GameObject go in objects) {
				markDestroyed(go);
			}
			objects.Clear();
			pendingDestroy.Clear();
			pendingLevel = -1;
			pointerTarget = null;
			pressedTarget = null;
			loading = false;
			frameCount = 0;
			fixedTime = 0.0f;
			Time.reset();
			Input.reset();
			PlayerPrefs.reload();
			Resources.prefabs.Clear();
			Application.loadedLevel = 0;
			Application.quitRequested = false;
			Advertisements.Advertisement.reset();
			Everyplay.reset();
			AndroidInAppPurchaseManager.reset();
		}

		/// <summary>All live objects of the scene.</summary>
		public static List<GameObject> all() {
			List<GameObject> result = new List<GameObject>();
			foreach(GameObject go in objects) {
				if(!go.isAsset && !go.destroyed) {
					result.Add(go);
				}
			}
			return result;
		}

		/// <summary>Marks an object and its children as an asset (a prefab): out of the scene, never run.</summary>
		public static GameObject asset(GameObject go) {
			go.isAsset = true;
			foreach(Transform child in go.transform.children) {
				asset(child.gameObject);
			}
			return go;
		}

		/// <summary>Loads scene i now: what is not kept is destroyed, then the builder builds it.</summary>
		public static void loadLevel(int i) {
			pendingLevel = -1;
			foreach(GameObject go in all()) {
				if(go.transform.parent == null && !go.keep) {
					destroyNow(go);
				}
			}
			Application.loadedLevel = i;
			Time.levelLoaded();
			loading = true;
			try {
				sceneBuilder(i);
			}
			finally {
				loading = false;
			}
			foreach(GameObject go in all()) {
				if(go.transform.parent == null && !go.keep) {
					awaken(go);
				}
			}
		}

		internal static void requestLevel(int i) {
			pendingLevel = i;
		}

		/// <summary>Runs one frame of dt seconds.</summary>
		public static void step(float dt) {
			frameCount++;
			Time.advance(dt);
			runStarts();
			fixedTime += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			while(fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0.0f) {
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				broadcast("FixedUpdate");
				foreach(Rigidbody body in live<Rigidbody>()) {
					body.integrate(Time.fixedDeltaTime);
				}
			}
			Time.deltaTime = frameDelta;
			mouseEvents();
			broadcast("Update");
			foreach(AudioSource source in live<AudioSource>()) {
				source.tick();
			}
			resumeCoroutines(false);
			broadcast("LateUpdate");
			GUI.begin();
			// OnGUI runs once per frame here, unlike Unity, which calls it several times a frame,
			// at least once for layout and once for repaint.
			broadcast("OnGUI");
			GUI.end();
			resumeCoroutines(true);
			flushDestroyed();
			Input.endFrame();
			if(pendingLevel >= 0) {
				loadLevel(pendingLevel);
				// A loaded scene's objects start before it is first drawn.
				runStarts();
			}
		}

		/// <summary>A contact between two objects, as the physics engine reports it.</summary>
		public static void contact(GameObject a, GameObject b, bool begin) {
			Collider ca = a.GetComponent<Collider>();
			Collider cb = b.GetComponent<Collider>();
			bool trigger = (ca != null && ca.isTrigger) || (cb != null && cb.isTrigger);
			string method = (trigger ? "OnTrigger" : "OnCollision") + (begin ? "Enter" : "Exit");
			if(!trigger) {
				rest(a.GetComponent<Rigidbody>(), b, cb, begin);
				rest(b.GetComponent<Rigidbody>(), a, ca, begin);
			}
			a.SendMessage(method, trigger ? (object)cb : new Collision(cb));
			b.SendMessage(method, trigger ? (object)ca : new Collision(ca));
		}

		// A body that touches another rests on its top until the contact ends.
		static void rest(Rigidbody body, GameObject other, Collider collider, bool begin) {
			if(body == null || body.isKinematic || collider == null) {
				return;
			}
			if(!begin) {
				body.supports.Remove(collider);
				return;
			}
			body.supports.Add(collider);
			// The body is snapped to the other object's transform height, rather than being kept
			// apart by the colliders' shapes as Unity's physics would do.
			body.supportHeight = other.transform.position.y;
			Vector3 p = body.transform.position;
			p.y = body.supportHeight;
			body.transform.position = p;
			if(body.velocity.y < 0) {
				body.velocity.y = 0;
			}
		}

		/// <summary>A drag of the pointer: IDragHandler on the pointer's object, else on every one.</summary>
		public static void drag(Vector2 delta) {
			PointerEventData data = new PointerEventData { delta = delta, position = Input.mousePosition };
			IDragHandler[] own = pointerTarget == null ? new IDragHandler[0] : pointerTarget.GetComponents<IDragHandler>();
			// With no drag handler on the pointer's object, every active handler in the scene
			// receives the drag, unlike Unity, which sends it only to the object being dragged.
			foreach(IDragHandler handler in own.Length > 0 ? (IEnumerable<IDragHandler>)own : live<IDragHandler>()) {
				handler.OnDrag(data);
			}
		}

		static void mouseEvents() {
			if(Input.GetMouseButtonDown(0) && pointerTarget != null && pointerTarget.activeInHierarchy) {
				pressedTarget = pointerTarget;
				if(pressedTarget.GetComponent<GUIElement>() != null || pressedTarget.GetComponent<Collider>() != null) {
					pressedTarget.SendMessage("OnMouseDown");
				}
			}
			if(Input.GetMouseButtonUp(0) && pressedTarget != null) {
				GameObject target = pressedTarget;
				pressedTarget = null;
				if(target.GetComponent<GUIElement>() != null || target.GetComponent<Collider>() != null) {
					target.SendMessage("OnMouseUp");
				}
				Button button = target.GetComponent<Button>();
				if(target == pointerTarget && button != null && button.isActiveAndEnabled && button.interactable) {
					button.onClick.Invoke();
				}
			}
		}

		internal static List<T> live<T>() {
			List<T> result = new List<T>();
			foreach(GameObject go in all()) {
				if(!go.activeInHierarchy) {
					continue;
				}
				foreach(Component c in go.components) {
					if(c is T && (!(c is Behaviour) || ((Behaviour)c).enabled)) {
						result.Add((T)(object)c);
					}
				}
			}
			return result;
		}

		static void runStarts() {
			foreach(MonoBehaviour b in live<MonoBehaviour>()) {
				if(b.awoken && !b.started && !b.destroyed && b.isActiveAndEnabled) {
					b.started = true;
					call(b, "Start", null);
				}
			}
		}

		static void broadcast(string method) {
			foreach(MonoBehaviour b in live<MonoBehaviour>()) {
				if(b.started && !b.destroyed && b.isActiveAndEnabled) {
					call(b, method, null);
				}
			}
		}

		internal static MethodInfo findMethod(Type t, string name) {
			string key = t.FullName + ":" + name;
			MethodInfo m;
			if(!methods.TryGetValue(key, out m)) {
				for(Type type = t; type != null && m == null; type = type.BaseType) {
					foreach(MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if(candidate.Name == name && candidate.GetParameters().Length <= 1) {
							m = candidate;
							break;
						}
					}
				}
				methods[key] = m;
			}
			return m;
		}

		internal static void call(Component c, string name, object arg) {
			MethodInfo m = findMethod(c.GetType(), name);
			if(m == null) {
				return;
			}
			object result;
			try {
				result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch(TargetInvocationException e) {
				// An exception from a script method is rethrown and ends the frame, unlike Unity,
				// which logs it and goes on calling the other scripts.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if(result is IEnumerator && c is MonoBehaviour) {
				((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			}
		}

		internal static void advance(Coroutine co) {
			if(co.done) {
				return;
			}
			if(!co.routine.MoveNext()) {
				co.done = true;
				co.owner.coroutines.Remove(co);
				return;
			}
			object y = co.routine.Current;
			co.frame = frameCount;
			co.waitFor = y;
			if(y is WaitForSeconds) {
				co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
			}
		}

		static void resumeCoroutines(bool endOfFrame) {
			List<Coroutine> running = new List<Coroutine>();
			foreach(MonoBehaviour b in live<MonoBehaviour>()) {
				running.AddRange(b.coroutines);
			}
			foreach(Coroutine co in running) {
				if(co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) {
					continue;
				}
				object y = co.waitFor;
				bool ready;
				if(y is WaitForEndOfFrame) {
					ready = endOfFrame;
				}
				else if(endOfFrame) {
					ready = false;
				}
				else if(y is WaitForSeconds) {
					ready = Time.time >= co.resumeAt;
				}
				else if(y is Coroutine) {
					ready = ((Coroutine)y).done;
				}
				else {
					// Any other yield, WaitForFixedUpdate included, resumes after Update on a
					// later frame; Unity resumes WaitForFixedUpdate right after the fixed steps
					// instead.
					ready = frameCount > co.frame;
				}
				if(ready) {
					advance(co);
				}
			}
		}

		internal static void componentAdded(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if(b != null && !loading && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) {
				awakeBehaviour(b);
			}
		}

		static void awakeBehaviour(MonoBehaviour b) {
			b.awoken = true;
			call(b, "Awake", null);
			if(b.enabled && !b.destroyed) {
				call(b, "OnEnable", null);
			}
		}

		static void awaken(GameObject go) {
			if(!go.activeInHierarchy || go.isAsset) {
				return;
			}
			foreach(Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if(b != null && !b.awoken) {
					awakeBehaviour(b);
				}
			}
			foreach(Transform child in go.transform.children.ToArray()) {
				awaken(child.gameObject);
			}
		}

		internal static void activationChanged(GameObject go, bool active) {
			if(loading || go.isAsset) {
				return;
			}
			if(active) {
				foreach(Component c in go.components.ToArray()) {
					MonoBehaviour b = c as MonoBehaviour;
					if(b == null) {
						continue;
					}
					if(!b.awoken) {
						awakeBehaviour(b);
					}
					else if(b.enabled) {
						call(b, "OnEnable", null);
					}
				}
			}
			else {
				foreach(Component c in go.components.ToArray()) {
					MonoBehaviour b = c as MonoBehaviour;
					if(b != null && b.awoken) {
						b.StopAllCoroutines();
						if(b.enabled) {
							call(b, "OnDisable", null);
						}
					}
				}
			}
			foreach(Transform child in go.transform.children.ToArray()) {
				if(child.gameObject.activeSelf) {
					activationChanged(child.gameObject, active);
				}
			}
		}

		internal static void enabledChanged(Behaviour b) {
			MonoBehaviour m = b as MonoBehaviour;
			if(m != null && m.awoken && !loading && m.gameObject.activeInHierarchy) {
				call(m, m.enabled ? "OnEnable" : "OnDisable", null);
			}
		}

		internal static void destroy(Object o) {
			if(!ReferenceEquals(o, null) && !pendingDestroy.Contains(o)) {
				pendingDestroy.Add(o);
			}
		}

		static void flushDestroyed() {
			while(pendingDestroy.Count > 0) {
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				if(o is GameObject) {
					destroyNow((GameObject)o);
				}
				else if(o is Component && !o.destroyed) {
					Component c = (Component)o;
					bye(c);
					c.gameObject.components.Remove(c);
					c.destroyed = true;
				}
				else {
					o.destroyed = true;
				}
			}
		}

		static void bye(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if(b != null && b.awoken && !b.destroyed) {
				b.StopAllCoroutines();
				if(b.enabled && b.gameObject.activeInHierarchy) {
					call(b, "OnDisable", null);
				}
				call(b, "OnDestroy", null);
			}
		}

		static void destroyNow(GameObject go) {
			if(go.destroyed) {
				return;
			}
			foreach(Transform child in go.transform.children.ToArray()) {
				destroyNow(child.gameObject);
			}
			foreach(Component c in go.components.ToArray()) {
				bye(c);
			}
			go.transform.setParent(null);
			markDestroyed(go);
			objects.Remove(go);
		}

		static void markDestroyed(GameObject go) {
			go.destroyed = true;
			foreach(Component c in go.components) {
				c.destroyed = true;
			}
		}

		internal static Object instantiate(Object original, Vector3? position, Quaternion? rotation) {
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = cloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach(KeyValuePair<Object, Object> pair in map) {
				if(pair.Key is Component && !(pair.Key is Transform)) {
					copyFields(pair.Key, pair.Value, map);
				}
			}
			copy.transform.localPosition = position.HasValue ? position.Value : source.transform.position;
			copy.transform.localRotation = rotation.HasValue ? rotation.Value : source.transform.rotation;
			copy.transform.localScale = source.transform.lossyScale;
			if(!loading) {
				awaken(copy);
			}
			return comp != null ? map[comp] : copy;
		}

		static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeFlag = source.activeFlag;
			map[source] = copy;
			foreach(Component c in source.components) {
				Component cc;
				if(c is Transform) {
					cc = c is RectTransform ? copy.AddComponent<RectTransform>() : copy.transform;
					Transform t = (Transform)cc;
					RectTransform rt = c as RectTransform;
					if(rt != null) {
						((RectTransform)t).sizeDelta = rt.sizeDelta;
					}
					t.localPosition = ((Transform)c).localPosition;
					t.localRotation = ((Transform)c).localRotation;
					t.localScale = ((Transform)c).localScale;
				}
				else {
					cc = (Component)Activator.CreateInstance(c.GetType());
					cc.gameObject = copy;
					copy.components.Add(cc);
				}
				map[c] = cc;
			}
			foreach(Transform child in source.transform.children) {
				GameObject cchild = cloneTree(child.gameObject, map);
				cchild.transform.setParent(copy.transform);
			}
			return copy;
		}

		static void copyFields(Object from, Object to, Dictionary<Object, Object> map) {
			Behaviour fb = from as Behaviour;
			if(fb != null) {
				((Behaviour)to).setEnabledSilently(fb.enabled);
			}
			Assembly engine = typeof(Engine).Assembly;
			for(Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if(f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null) {
						continue;
					}
					if(t.Assembly != engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) {
						continue;
					}
					f.SetValue(to, remap(f.GetValue(from), map));
				}
			}
		}

		static object remap(object value, Dictionary<Object, Object> map) {
			Object o = value as Object;
			if(!ReferenceEquals(o, null)) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if(array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType())) {
				Array copy = (Array)array.Clone();
				for(int i = 0; i < copy.Length; ++i) {
					copy.SetValue(remap(copy.GetValue(i), map), i);
				}
				return copy;
			}
			// Lists, arrays of non-engine types and serializable class instances come back as the
			// same object, so a clone shares them with its original, unlike Unity, which gives the
			// clone its own copies.
			return value;
		}
	}
}
