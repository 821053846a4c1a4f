/*
 * Blends floats by weight 1 - t^power, so t = 1 returns fromValue; with power 2, t = 0.5 gives
 * weight 0.75.
 */
using UnityEngine;

namespace Dratetix {
	public class InvPowerFloatAnimator: IAnimator<float> {
		
		protected float power;
		
		public InvPowerFloatAnimator(float power) {
			this.power = power;
		}
		
		public float interpolate (float fromValue, float toValue, float t) {
			return Mathf.Lerp(fromValue, toValue, 1 - Mathf.Pow(t, power));
		}
	}
}
