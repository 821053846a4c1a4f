/*
 * Returns fromValue until t is approximately 1, then returns toValue, so the bool flips only at
 * the end.
 */
using UnityEngine;

namespace Dratetix
{
	public class FlipBooleanAnimator : IAnimator<bool>
	{	
		public bool interpolate(bool fromValue, bool toValue, float t)
		{
			if (Mathf.Approximately(t, 1.0f))
			{
				return toValue;
			}
			return fromValue;
		}
	}
}
