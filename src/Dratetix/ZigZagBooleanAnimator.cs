/*
 * Returns fromValue for t below 0.25 and from 0.75 on, and toValue in between; t = 0.5 gives
 * toValue.
 */
using UnityEngine;

namespace Dratetix {
	public class ZigZagBooleanAnimator: IAnimator<bool> {
		
		public ZigZagBooleanAnimator() {
			
		}

		public bool interpolate(bool fromValue, bool toValue, float t) {
			if (t < 0.25f) {
				return fromValue;
			} else if (t < 0.75f) {
				return toValue;
			} else {
				return fromValue;
			}
		}
	}
}
