/*
 * Moves a vector to toValue at t = 0.5 and back to fromValue at t = 1; t = 0.75 gives the
 * midpoint.
 */
using UnityEngine;

namespace Dratetix {
	public class PeakVector3Animator: IAnimator<Vector3> {

		public PeakVector3Animator() {

		}

		public Vector3 interpolate(Vector3 fromValue, Vector3 toValue, float t) {
			if (t < 0.5f) {
				return Vector3.Lerp(fromValue, toValue, t / 0.5f);
			} else {
				return Vector3.Lerp(toValue, fromValue, (t - 0.5f) / 0.5f);
			}
		}
	}
}
