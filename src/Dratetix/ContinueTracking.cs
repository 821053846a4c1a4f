/*
 * Counts the continues the player has used and keeps the count in PlayerPrefs under one key. spend
 * saves after each increment. readLocal yields 0 when nothing was stored, since GetInt returns 0
 * for a missing key.
 */
using UnityEngine;

namespace Dratetix
{
	public class ContinueTracking: PersistentSingleton<ContinueTracking>, ISyncable
	{
		public int continueUsed = 0;
		protected readonly string key = "continueUsed";
		protected bool initialized;
		
		
		public void readLocal() {
			continueUsed = PlayerPrefs.GetInt(key);
		}
		
		public void writeLocal() {
			PlayerPrefs.SetInt(key, continueUsed);
		}
		
		public int SpentNum {
			get {
				return continueUsed;
			}
		}
		
		public void initialize() {
			if(!initialized) {
				readLocal();
				initialized = true;
			}
		}
		
		public void spend() {
			continueUsed++;
			writeLocal();
		}
	}
}
