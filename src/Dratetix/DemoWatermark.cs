using UnityEngine;

namespace Dratetix {
	public class DemoWatermark : MonoBehaviour {
	
		public GUIText demo;
		public GUIText copyright;
		
		// Use this for initialization
		public void Start () {
			// Both texts go through AdjustUI.uniformAdjust once, when the scene starts.
			AdjustUI.uniformAdjust(demo);
			AdjustUI.uniformAdjust(copyright);
		}
	}
}
