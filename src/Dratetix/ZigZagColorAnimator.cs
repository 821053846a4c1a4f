/*
 * Blends fromValue to toValue across t in [0, 0.5), then back to fromValue by t = 1; t = 0.25
 * gives the midpoint.
 */
using UnityEngine;

namespace Dratetix {
	public class ZigZagColorAnimator: IAnimator<Color> {
		
		public ZigZagColorAnimator() {
			
		}
		
		public Color interpolate(Color fromValue, Color toValue, float t) {
			if (t < 0.5f) {
				return Color.Lerp(fromValue, toValue, t / 0.5f);
			} else {
				return Color.Lerp(toValue, fromValue, (t - 0.5f) / 0.5f);
			}
		}
	}
}
