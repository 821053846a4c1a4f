/*
 * Eases colors in with weight t^power; with power 2, t = 0.5 gives weight 0.25.
 */
using UnityEngine;

namespace Dratetix {
	public class PowerColorAnimator: IAnimator<Color> {

		protected float power;
		
		public PowerColorAnimator(float power) {
			this.power = power;
		}
		
		public Color interpolate (Color fromValue, Color toValue, float t) {
			return Color.Lerp(fromValue, toValue, Mathf.Pow(t, power));
		}
	}
}
