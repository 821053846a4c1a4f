/*
 * Lazy singleton accessor that finds an existing T in the scene or creates a GameObject for it,
 * without keeping it across scene loads.
 */
using UnityEngine;

namespace Dratetix {
	public abstract class SingletonBase<T>: MonoBehaviour where T: MonoBehaviour {
		
		protected static T instance;
		
		public static T Instance {
			get {
				if ( instance == null ) {
					instance = FindObjectOfType(typeof(T)) as T;
					if ( instance == null ) {
						instance = new GameObject().AddComponent<T>();
						instance.gameObject.name = instance.GetType().Name;
					}
				}
				
				return instance;
			}
		}
	}
}
