/*
 * Returns fromValue until t is approximately 1, then returns toValue, so the text swaps only at
 * the end.
 */
using UnityEngine;

namespace Dratetix
{
	public class FlipStringAnimator : IAnimator<string>
	{	
		public string interpolate(string fromValue, string toValue, float t)
		{
			if (Mathf.Approximately(t, 1.0f))
			{
				return toValue;
			}
			return fromValue;
		}
	}
}
