/*
 * Eases 3D vectors in with weight t^power; power 1 gives plain linear interpolation.
 */
using UnityEngine;

namespace Dratetix {
	public class PowerVector3Animator: IAnimator<Vector3> {

		protected float power;

		public PowerVector3Animator(float power) {
			this.power = power;
		}

		public Vector3 interpolate (Vector3 fromValue, Vector3 toValue, float t) {
			return Vector3.Lerp(fromValue, toValue, Mathf.Pow(t, power));
		}
	}
}
