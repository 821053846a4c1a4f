// Stand-in for the UnionAssets.FLE event library bundled with the Android Native plug-in: listeners
// by event name and a dispatch that calls them with a CEvent. Not the library's code.
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE {
	public delegate void EventHandlerFunction();
	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent {
		public CEvent(string name, object data) {
			this.name = name;
			this.data = data;
		}

		public string name { get; private set; }
		public object data { get; private set; }
	}

	public class EventDispatcher : MonoBehaviour {
		Dictionary<string, List<EventHandlerFunction>> plain = new Dictionary<string, List<EventHandlerFunction>>();
		Dictionary<string, List<DataEventHandlerFunction>> withData = new Dictionary<string, List<DataEventHandlerFunction>>();

		static List<T> listeners<T>(Dictionary<string, List<T>> all, string name) {
			List<T> list;
			if(!all.TryGetValue(name, out list)) {
				all[name] = list = new List<T>();
			}
			return list;
		}

		public void addEventListener(string eventName, EventHandlerFunction handler) {
			listeners(plain, eventName).Add(handler);
		}

		public void addEventListener(string eventName, DataEventHandlerFunction handler) {
			listeners(withData, eventName).Add(handler);
		}

		public void removeEventListener(string eventName, EventHandlerFunction handler) {
			listeners(plain, eventName).Remove(handler);
		}

		public void removeEventListener(string eventName, DataEventHandlerFunction handler) {
			listeners(withData, eventName).Remove(handler);
		}

		public void dispatch(string eventName, object data) {
			foreach(EventHandlerFunction handler in listeners(plain, eventName).ToArray()) {
				handler();
			}
			CEvent e = new CEvent(eventName, data);
			foreach(DataEventHandlerFunction handler in listeners(withData, eventName).ToArray()) {
				handler(e);
			}
		}
	}
}
