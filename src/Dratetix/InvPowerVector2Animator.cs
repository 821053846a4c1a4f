/*
 * Blends 2D vectors by weight 1 - t^power; with power 3, t = 0.5 gives weight 0.875, near toValue.
 */
using UnityEngine;

namespace Dratetix {
	public class InvPowerVector2Animator: IAnimator<Vector2> {

		protected float power;
		
		public InvPowerVector2Animator(float power) {
			this.power = power;
		}
		
		public Vector2 interpolate (Vector2 fromValue, Vector2 toValue, float t) {
			return Vector2.Lerp(fromValue, toValue, 1 - Mathf.Pow(t, power));
		}
	}
}
