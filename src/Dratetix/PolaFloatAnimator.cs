/*
 * Weight 1 - 4(t - center)^2; with center 0.5, t = 0.5 gives toValue, and t = 0 or 1 gives
 * fromValue.
 */
using UnityEngine;

namespace Dratetix {
	public class PolaFloatAnimator: IAnimator<float> {
		
		protected float _center;
		protected float _t;
		
		public PolaFloatAnimator(float center) {
			_center = center;
		}

		public float interpolate (float fromValue, float toValue, float t) {
			_t = 1.0f - Mathf.Pow((t - _center), 2) * 4;
			return Mathf.Lerp(fromValue, toValue, _t);
		}
	}
}
