/*
 * Three legs: 0 to fromValue over t in [0, 0.25), fromValue to toValue up to 0.75, then toValue
 * back to 0; t = 0.5 gives the midpoint of fromValue and toValue.
 */
using UnityEngine;

namespace Dratetix {
	public class ZigZagFloatAnimator: IAnimator<float> {
		
		public ZigZagFloatAnimator() {
			
		}

		public float interpolate(float fromValue, float toValue, float t) {
			if (t < 0.25f) {
				return Mathf.Lerp(0.0f, fromValue, t / 0.25f);
			} else if (t < 0.75f) {
				return Mathf.Lerp(fromValue, toValue, (t - 0.25f) / 0.5f);
			} else {
				return Mathf.Lerp(toValue, 0.0f, (t - 0.75f) / 0.25f);
			}
		}
	}
}
