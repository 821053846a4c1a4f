/*
 * Per-round flags and counters; reset zeroes every field so the value can be reused for the next
 * round.
 */
using UnityEngine;

//stats per round
public struct RoundStat {
	public float score;
	public bool ateFruit;
	public bool hitBox;
	public bool enterBox;
	public bool throughBox;
	public int rotateFwdStepCount;
	public int rotateBakStepCount;	

	public void reset(){
		score = 0f;
		ateFruit = false;
		hitBox = false;
		enterBox = false;
		throughBox = false;
		rotateFwdStepCount = 0;
		rotateBakStepCount = 0;
	}
}
