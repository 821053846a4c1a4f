/*
 * Blends two 2D vectors with Vector2.Lerp, which clamps t to the range 0 to 1.
 */
using UnityEngine;

namespace Dratetix
{
	public class LinearVector2Animator : IAnimator<Vector2>
	{
		public Vector2 interpolate(Vector2 fromValue, Vector2 toValue, float t)
		{
			return Vector2.Lerp(fromValue, toValue, t);
		}
	}
}
