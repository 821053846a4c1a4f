/*
 * Vector3.Lerp clamps, so where 1 - 4(t - center)^2 drops below 0, for t over 0.5 from center,
 * fromValue results.
 */
using UnityEngine;

namespace Dratetix {
	public class PolaVector3Animator: IAnimator<Vector3> {
		
		protected float _center;
		protected float _t;
		
		public PolaVector3Animator(float center) {
			_center = center;
		}
		
		public Vector3 interpolate (Vector3 fromValue, Vector3 toValue, float t) {
			_t = 1.0f - Mathf.Pow((t - _center), 2) * 4;
			return Vector3.Lerp(fromValue, toValue, _t);
		}
	}
}
