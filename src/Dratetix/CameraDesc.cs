using UnityEngine;

namespace Dratetix {
	/// <summary>
	/// Where the camera looks from: pan offset, pitch angle and zoom distance.
	/// </summary>
	public class CameraDesc {
		public Vector3 pan;
		public float angle;
		public float zoom;
	}
}
