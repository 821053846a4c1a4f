/*
 * Eases floats in with weight t^power; with power 2, t = 0.5 gives weight 0.25.
 */
using UnityEngine;

namespace Dratetix {
	public class PowerFloatAnimator: IAnimator<float> {

		protected float power;

		public PowerFloatAnimator(float power) {
			this.power = power;
		}

		public float interpolate (float fromValue, float toValue, float t) {
			return Mathf.Lerp(fromValue, toValue, Mathf.Pow(t, power));
		}
	}
}
