/*
 * Fills the empty serialized references of every script under roots in one pass. wire gathers the
 * trees depth-first into a queue and walks it by index; for each script component, fields fills
 * strings, arrays, engine references and nested serializable script objects, and calls resolve for
 * each missing reference. resolve may make placeholder children through child, which appends them
 * to that same queue, so their own scripts are wired later in the pass. The seen set lasts for the
 * whole pass, so no object has its fields filled twice.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does what the editor's saved scene does for the scripts' fields: a reference that the scene
/// code left empty is filled from the object of that name (for a text or image, one among the
/// script's own children, as each script holds its own labels), else from the script's own object
/// (engine components), else from the one script of that type in the scene, else from a blank
/// placeholder named after the field. Arrays of engine objects get placeholderCount blanks, other
/// arrays and strings start empty, as the editor saves them.
/// </summary>
static class Wiring {
	public const int placeholderCount = 12;
	static Assembly scripts = typeof(MainLogic).Assembly;
	static Assembly engine = typeof(Object).Assembly;

	public static void wire(List<GameObject> roots) {
		List<GameObject> queue = new List<GameObject>();
		foreach(GameObject root in roots) {
			collect(root, queue);
		}
		HashSet<object> seen = new HashSet<object>();
		// Counted by index rather than with foreach, because child() adds to queue while this loop
		// runs, and a foreach would throw on that change.
		for(int i = 0; i < queue.Count; ++i) {
			GameObject go = queue[i];
			foreach(Component c in go.GetComponents<Component>()) {
				if(c.GetType().Assembly == scripts) {
					fields(c, go, queue, seen);
				}
				AudioSource source = c as AudioSource;
				if(source != null && source.clip == null) {
					source.clip = new AudioClip { name = go.name };
				}
			}
		}
	}

	static void collect(GameObject go, List<GameObject> into) {
		into.Add(go);
		for(int i = 0; i < go.transform.childCount; ++i) {
			collect(go.transform.GetChild(i).gameObject, into);
		}
	}

	static void fields(object target, GameObject owner, List<GameObject> queue, HashSet<object> seen) {
		// Returns at once for an object already visited, so a serializable instance referenced
		// from two fields, or a cycle of them, is handled once.
		if(!seen.Add(target)) {
			return;
		}
		// Walks up the base classes only while they come from the scripts' assembly, so inherited
		// script fields are filled but MonoBehaviour's own are not.
		for(Type t = target.GetType(); t != null && t.Assembly == scripts; t = t.BaseType) {
			foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if(f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) {
					continue;
				}
				object value = f.GetValue(target);
				Type type = f.FieldType;
				if(type == typeof(string)) {
					if(value == null) {
						f.SetValue(target, "");
					}
				}
				else if(type.IsArray) {
					Type element = type.GetElementType();
					Array array = (Array)value;
					if(array == null) {
						// For example, a null AudioClip[] field named sounds becomes 12 new clips
						// named sounds0 to sounds11, while a null array of a script type stays
						// empty.
						bool blanks = typeof(Object).IsAssignableFrom(element) && element.Assembly == engine;
						array = Array.CreateInstance(element, blanks ? placeholderCount : 0);
						f.SetValue(target, array);
					}
					if(typeof(Object).IsAssignableFrom(element)) {
						for(int i = 0; i < array.Length; ++i) {
							if(array.GetValue(i) == null) {
								array.SetValue(resolve(element, f.Name + i, owner, queue), i);
							}
						}
					}
				}
				else if(typeof(Object).IsAssignableFrom(type)) {
					if((Object)value == null) {
						f.SetValue(target, resolve(type, f.Name, owner, queue));
					}
				}
				else if(type.IsClass && type.GetCustomAttribute<SerializableAttribute>() != null && type.Assembly == scripts) {
					if(value == null && type.GetConstructor(Type.EmptyTypes) != null) {
						value = Activator.CreateInstance(type);
						f.SetValue(target, value);
					}
					if(value != null) {
						fields(value, owner, queue, seen);
					}
				}
			}
		}
	}

	static GameObject find(string name, GameObject owner, bool own) {
		List<GameObject> candidates = new List<GameObject>();
		if(own) {
			collect(owner, candidates);
		}
		else if(Engine.all().Contains(owner)) {
			candidates = Engine.all();
		}
		else {
			collect(owner.transform.root.gameObject, candidates);
		}
		foreach(GameObject go in candidates) {
			if(go.name == name) {
				return go;
			}
		}
		return null;
	}

	static Object resolve(Type type, string name, GameObject owner, List<GameObject> queue) {
		if(!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) {
			Object asset = type == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}
		// Only Graphic and GUIElement types are looked up among the owner's own descendants, the
		// owner included; other types search the whole scene, or the owner's root tree when the
		// owner is not in the scene.
		GameObject named = find(name, owner, typeof(Graphic).IsAssignableFrom(type) || typeof(GUIElement).IsAssignableFrom(type));
		if(type == typeof(GameObject)) {
			if(named == null) {
				named = child(owner, name, queue);
				named.AddComponent<MeshRenderer>();
			}
			return named;
		}
		if(named != null) {
			Component c = named.GetComponent(type);
			// A named object without the component gets an engine component added; a script type
			// that it lacks falls through to the fallbacks below.
			if(c == null && type.Assembly == engine) {
				c = named.AddComponent(type);
			}
			if(c != null) {
				return c;
			}
		}
		if(type.Assembly == engine && (!typeof(Transform).IsAssignableFrom(type) || name == "rectTr")) {
			Component own = owner.GetComponent(type);
			if(own != null) {
				return own;
			}
		}
		// The count must be exactly 1: with no instance, or with two or more, a script reference
		// becomes a new placeholder child instead.
		if(type.Assembly == scripts && Engine.all().Contains(owner)) {
			Component only = null;
			int count = 0;
			foreach(GameObject go in Engine.all()) {
				Component c = go.GetComponent(type);
				if(c != null) {
					only = c;
					count++;
				}
			}
			if(count == 1) {
				return only;
			}
		}
		GameObject made = child(owner, name, queue);
		if(type == typeof(Transform)) {
			return made.transform;
		}
		if(typeof(Graphic).IsAssignableFrom(type) || typeof(Selectable).IsAssignableFrom(type) || type == typeof(RectTransform)) {
			made.AddComponent<RectTransform>();
		}
		return type == typeof(RectTransform) ? made.transform : made.AddComponent(type);
	}

	static GameObject child(GameObject owner, string name, List<GameObject> queue) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(owner.transform, false);
		go.layer = owner.layer;
		if(owner.transform is RectTransform) {
			go.AddComponent<RectTransform>();
		}
		// Under an object outside the live scene, such as a prefab, the placeholder is marked as
		// an asset so that it is not run.
		if(!Engine.all().Contains(owner)) {
			Engine.asset(go);
		}
		queue.Add(go);
		return go;
	}
}
