/*
 * Session totals with highscore and best combo; reset clears every field, highscore included.
 */
using UnityEngine;

//stats per session
public struct SessionStat {
	public float score;
	public float highscore;
	public int combo;
	public int maxCombo;
	public int course;
	public int fruit;
	public bool isNewHighscore;
	
	public void reset(){
		score = 0;
		highscore = 0;
		combo = 0;
		maxCombo = 0;
		course = 0;
		fruit = 0;
		isNewHighscore = false;
	}
}
