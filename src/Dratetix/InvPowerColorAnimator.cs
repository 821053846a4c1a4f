/*
 * Blends colors by weight 1 - t^power, so t = 0 returns toValue; with power 2, t = 0.5 gives
 * weight 0.75.
 */
using UnityEngine;

namespace Dratetix {
	public class InvPowerColorAnimator: IAnimator<Color> {

		protected float power;
		
		public InvPowerColorAnimator(float power) {
			this.power = power;
		}
		
		public Color interpolate (Color fromValue, Color toValue, float t) {
			return Color.Lerp(fromValue, toValue, 1 - Mathf.Pow(t, power));
		}
	}
}
