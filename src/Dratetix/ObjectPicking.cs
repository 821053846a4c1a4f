/*
 * Makes a weighted random choice among registered objects. addObj stores each object with a weight
 * and an enabled flag in a dictionary; setProbability changes the weight, and disableObject and
 * reactivate toggle the flag. pick turns the enabled weights into consecutive slices of [0, 1] and
 * returns the object whose slice holds a random number. initialize creates the collections, so it
 * must run before any other call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dratetix {
	public class ObjectPicking<T> {

		protected struct ObjectDesc {

			public T obj;
			public float probability;
			public bool enabled;

			public void enable() {
				enabled = true;
			}
		}

		protected struct PickEntry {

			public T obj;
			public float lower;
			public float higher;

			public PickEntry(T theObj, float lowerBound, float higherBound) {
				obj = theObj;
				lower = lowerBound;
				higher = higherBound;
			}
		}

		protected Dictionary<T, ObjectDesc> pool;
		protected List<PickEntry> pickTable;

		protected bool initialized = false;

		private ObjectDesc tempDesc;

		public ObjectPicking() {
		}

		public void initialize() {
			pool = new Dictionary<T, ObjectDesc>();
			pickTable = new List<PickEntry>();

			initialized = true;
		}

		public void reset() {
			pool.Clear();
			pickTable.Clear();
		}

		public void addObj(T obj, float probability) {
			ObjectDesc desc;
			desc = new ObjectDesc();
			desc.obj = obj;
			desc.probability = probability;
			desc.enabled = true;

			// Dictionary.Add throws on a duplicate key, so each object can be added only once.
			pool.Add (obj, desc);
		}

		public void setProbability(T obj, float probability) {
			if (pool.ContainsKey(obj)) {
				// ObjectDesc is a struct, so the copy is edited and then written back into the
				// dictionary.
				tempDesc = pool[obj];
				tempDesc.probability = probability;
				pool[obj] = tempDesc;
			}
		}

		public void disableObject(T obj) {
			if (pool.ContainsKey(obj)) {
				tempDesc = pool[obj];
				tempDesc.enabled = false;
				pool[obj] = tempDesc;
			}
		}

		public void reactivate() {
			// Keys are copied first, because writing pool[key] while enumerating the live key
			// collection can invalidate the enumerator.
			foreach (T key in new List<T>(pool.Keys)) {
				tempDesc = pool[key];
				if (tempDesc.enabled == false) {
					tempDesc.enable();
					pool[key] = tempDesc;
				}
			}
		}

		public T pick() {
			
			int count = 0;
			float probabilitySum = 0.0f;
			
			foreach (ObjectDesc desc in pool.Values) {
				if (desc.enabled) {
					count++;
					probabilitySum += desc.probability;
				}
			}
			
			if (count > 0) {
				
				float t = 0.0f;
				
				// The table is rebuilt on every pick, so weight or enable changes take effect at
				// once.
				pickTable.Clear();
				
				foreach (ObjectDesc desc in pool.Values) {
					if (desc.enabled) {
						// Weights 1 and 3 give slices [0, 0.25) and [0.25, 1.0), so the second
						// object is picked about three times as often.
						pickTable.Add(new PickEntry(desc.obj, t, t + (desc.probability / probabilitySum)));
						t += (desc.probability / probabilitySum);
					}
				}
				
				float pick = UnityEngine.Random.Range(0.0f, 1.0f);
				
				// Random.Range with floats can return exactly 1.0, and rounding can leave the last
				// slice short of 1.0; a pick past every slice takes the last one.
				foreach (PickEntry entry in pickTable) {
					if (pick >= entry.lower && pick < entry.higher) {
						return entry.obj;
					}
				}			
				return pickTable[pickTable.Count - 1].obj;
			} 
			
			// With no enabled object this returns default(T), such as null for reference types.
			return default(T);
		}
	}
}
