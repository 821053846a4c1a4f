/*
 * Blends two 3D vectors with Vector3.Lerp, which clamps t to the range 0 to 1.
 */
using UnityEngine;

namespace Dratetix
{
	public class LinearVector3Animator : IAnimator<Vector3>
	{
		public Vector3 interpolate(Vector3 fromValue, Vector3 toValue, float t)
		{
			return Vector3.Lerp(fromValue, toValue, t);
		}
	}
}
