/*
 * Lazy singleton accessor: finds an existing T in the scene or creates a GameObject named after
 * the type, then marks it to survive scene loads.
 */
using UnityEngine;

namespace Dratetix {
	public abstract class PersistentSingleton<T>: MonoBehaviour where T: MonoBehaviour {
		
		protected static T instance;
		
		public static T Instance {
			get {
				if ( instance == null ) {
					instance = FindObjectOfType(typeof(T)) as T;
					if ( instance == null ) {
						instance = new GameObject().AddComponent<T>();
						instance.gameObject.name = instance.GetType().Name;
					}
					
					DontDestroyOnLoad(instance.gameObject);
				}
				return instance;
			}
		}
	}
}
