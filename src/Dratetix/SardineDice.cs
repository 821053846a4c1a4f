using UnityEngine;

namespace Dratetix {

/**
 *  This class rolls distance dice for player to go from current platform to next
 */
public sealed class SardineDice {
	public SardineDice(){}
	private static int platforms = 0;
	/// <summary>
	/// Each entry is the number of faces on one die, so six two-sided dice add 6 to 12 in all.
	/// </summary>
	private static int[] dice = new int[]{2, 2, 2, 2, 2, 2};
	private static readonly float variance = 3.1f;
	private static readonly int offset = 3;

	public static void reset(){ platforms = 0; }

	/// <summary>
	/// E.g. platforms 0 and combos 0 gives 6..12, plus 0, minus 3, so 3..9; the sigmoid term rises
	/// to 1 at combos 5 and to 3 for high combos.
	/// </summary>
	public static int roll(int combos){
		int sum = platforms;
	
		for(int i = 0; i < dice.Length; i++){ 
			// Random.value can be exactly 1, giving 100 % 2 = 0, which is still a valid roll.
			sum += 1 + (int)(Random.value * 100) % dice[i];
		}
		
		sum += (int)(variance / (1f + Mathf.Exp(5f - combos)));
		return sum - offset;		
	}
	
	public static void addPlatform(){ platforms++; }
}

}
