/*
 * Eases 2D vectors in with weight t^power; with power 3, t = 0.5 gives weight 0.125.
 */
using UnityEngine;

namespace Dratetix {
	public class PowerVector2Animator: IAnimator<Vector2> {

		protected float power;

		public PowerVector2Animator(float power) {
			this.power = power;
		}

		public Vector2 interpolate (Vector2 fromValue, Vector2 toValue, float t) {
			return Vector2.Lerp(fromValue, toValue, Mathf.Pow(t, power));
		}
	}
}
