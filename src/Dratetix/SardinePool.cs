/*
 * Keeps a sardine count stored in PlayerPrefs under one key. Count, grant and consume first call
 * initialize, which loads the saved value only once. grant and consume save after every change,
 * and consume floors the count at zero, so consuming 5 from 3 leaves 0.
 */
using UnityEngine;

namespace Dratetix {
	public class SardinePool : PersistentSingleton<SardinePool>, ISyncable {
		
		public int sardine;
		
		protected bool initialized = false;
		protected readonly string key = "sardine";
		
		public void readLocal() {
			sardine = PlayerPrefs.GetInt(key);
		}
		
		public void writeLocal() {
			PlayerPrefs.SetInt(key, sardine);
		}
		
		public int Count {
			get {
				initialize();
				return sardine;
			}
		}
		
		public void initialize() {
			if (!initialized) {
				this.readLocal();
				initialized = true;
			}
		}
		
		/// <summary>
		/// grant and consume read the saved value first, as Count does.
		/// </summary>
		public int grant(int count) {
			initialize();
			sardine += count;
			this.writeLocal();
			return sardine;
		}
		
		public int consume(int count) {
			initialize();
			sardine -= count;
			if (sardine < 0) {
				sardine = 0;
			}
			this.writeLocal();
			return sardine;
		}
	}
}
