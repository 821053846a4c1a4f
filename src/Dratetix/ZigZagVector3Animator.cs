/*
 * Rises from the zero vector to fromValue by t = 0.25, moves to toValue by t = 0.75, then returns
 * to zero at t = 1; t = 0.125 gives half of fromValue.
 */
using UnityEngine;

namespace Dratetix {
	public class ZigZagVector3Animator: IAnimator<Vector3> {
		
		public ZigZagVector3Animator() {
			
		}
		
		public Vector3 interpolate(Vector3 fromValue, Vector3 toValue, float t) {
			if (t < 0.25f) {
				return Vector3.Lerp(Vector3.zero, fromValue, t / 0.25f);
			} else if (t < 0.75f) {
				return Vector3.Lerp(fromValue, toValue, (t - 0.25f) / 0.5f);
			} else {
				return Vector3.Lerp(toValue, Vector3.zero, (t - 0.75f) / 0.25f);
			}
		}
	}
}
