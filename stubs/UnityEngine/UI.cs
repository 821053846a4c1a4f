// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): the
// text, image and button components as state, and a button's click listeners, which the host
// wires as the editor would and runs when the button is clicked. Not Unity's code.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) {
			listeners.Add(call);
		}

		public void Invoke() {
			foreach(UnityAction call in listeners.ToArray()) {
				call();
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour {
	}

	public class PointerEventData {
		public Vector2 delta;
		public Vector2 position;
	}

	public interface IDragHandler {
		void OnDrag(PointerEventData eventData);
	}
}

namespace UnityEngine.UI {
	public class Graphic : EventSystems.UIBehaviour {
		public Color color = Color.white;

		public RectTransform rectTransform {
			get { return transform as RectTransform; }
		}
	}

	public class MaskableGraphic : Graphic {
	}

	public class Text : MaskableGraphic {
		public string text = "";
		public Font font;
		public FontStyle fontStyle;
		public int fontSize = 14;
	}

	public class Image : MaskableGraphic {
		public Sprite sprite;
	}

	public class Selectable : EventSystems.UIBehaviour {
		public bool interactable = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Shadow : EventSystems.UIBehaviour {
		public Color effectColor = new Color(0, 0, 0, 0.5f);
	}

	public class Outline : Shadow {
	}
}
