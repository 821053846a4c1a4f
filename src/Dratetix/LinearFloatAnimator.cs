/*
 * Blends two floats with Mathf.Lerp, which clamps t to the range 0 to 1.
 */
using UnityEngine;

namespace Dratetix
{
	public class LinearFloatAnimator : IAnimator<float>
	{
		public float interpolate(float fromValue, float toValue, float t)
		{
			return Mathf.Lerp(fromValue, toValue, t);
		}
	}
}
