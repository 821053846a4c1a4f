/*
 * Blends two colours with Color.Lerp, which clamps t to the range 0 to 1.
 */
using UnityEngine;

namespace Dratetix
{
	public class LinearColorAnimator : IAnimator<Color>
	{
		public Color interpolate(Color fromValue, Color toValue, float t)
		{
			return Color.Lerp(fromValue, toValue, t);
		}
	}
}
