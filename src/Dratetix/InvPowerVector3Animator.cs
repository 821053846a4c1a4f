/*
 * Blends 3D vectors by weight 1 - t^power, so it starts at toValue and ends at fromValue as t runs
 * 0 to 1.
 */
using UnityEngine;

namespace Dratetix {
	public class InvPowerVector3Animator: IAnimator<Vector3> {

		protected float power;
		
		public InvPowerVector3Animator(float power) {
			this.power = power;
		}
		
		public Vector3 interpolate (Vector3 fromValue, Vector3 toValue, float t) {
			return Vector3.Lerp(fromValue, toValue, 1 - Mathf.Pow(t, power));
		}
	}
}
