/*
 * Picks a box type index from 0 to 3 by score. Below 50 it always returns 0. Above that, index 2,
 * then 1, then 3 ramp from weight 10 to 100 over successive score bands. The weights are
 * normalised into a cumulative table and sampled with Random.value. typeProb is a shared static
 * buffer that each call overwrites.
 */
using System;
using UnityEngine;

namespace Dratetix
{
	public sealed class BoxPicker
	{
		private static float endWeight = 100;
		private static float baseWeight = 10;
		private static float lowWeight = 5;
		
		private static float[] typeProb = {1f, 0, 0, 0};
		
		public static int pick(float score)
		{
			float ratio = 0;
			if(score < 50)
			{
				return 0;
			}
			else if( score <= 150)
			{
				ratio = Mathf.Clamp((score - 50) / 100, 0f, 1f);
				typeProb[0] = endWeight;
				// Example: score 100 gives ratio 0.5 and weights 100, 5, 55, 5. Divided by 165,
				// the cumulative table is about 0.61, 0.64, 0.97, 1.0.
				typeProb[2] = Mathf.Lerp(baseWeight, endWeight, ratio);
				typeProb[1] = lowWeight;
				typeProb[3] = lowWeight;
			}
			else if(score <= 300)
			{
				ratio = Mathf.Clamp((score - 150) / 150, 0f, 1f);
				typeProb[0] = endWeight;
				typeProb[2] = endWeight;
				typeProb[1] = Mathf.Lerp(baseWeight, endWeight, ratio);
				typeProb[3] = lowWeight;
			}
			else if(score <= 500)
			{
				ratio = Mathf.Clamp((score - 300) / 200, 0f, 1f);
				typeProb[0] = endWeight;
				typeProb[2] = endWeight;
				typeProb[1] = endWeight;
				typeProb[3] = Mathf.Lerp(baseWeight, endWeight, ratio);
			}
			else
			{
				typeProb[0] = endWeight;
				typeProb[1] = endWeight;
				typeProb[2] = endWeight;
				typeProb[3] = endWeight;
			}
			
			float totalWeight = 0;
			for(int i=0; i<4; ++i)
			{
				totalWeight += typeProb[i];
			}
			for(int i=0; i<4; ++i)
			{
				typeProb[i] /= totalWeight;
			}
			
			for(int i=1; i<4; ++i)
			{
				typeProb[i] += typeProb[i-1];
			}
			
			float temp = UnityEngine.Random.value;
			
			for(int i=0; i<4; ++i)
			{
				if(temp <= typeProb[i])
				{
					return i;
				}
			}
			
			// This fallback covers rounding that leaves the last cumulative value just below the
			// sample.
			return 0;
		}
	}
}
