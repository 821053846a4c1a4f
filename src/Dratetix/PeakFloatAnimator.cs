/*
 * Goes from fromValue to toValue over the first half of t and back again; t = 0.25 gives the
 * midpoint.
 */
using UnityEngine;

namespace Dratetix {
	public class PeakFloatAnimator: IAnimator<float> {

		public PeakFloatAnimator() {

		}

		public float interpolate(float fromValue, float toValue, float t) {
			if (t < 0.5f) {
				return Mathf.Lerp(fromValue, toValue, t / 0.5f);
			} else {
				return Mathf.Lerp(toValue, fromValue, (t - 0.5f) / 0.5f);
			}
		}
	}
}
