/*
 * Pools ICachable objects made by an allocator delegate. initialize creates capacity objects,
 * fetch dequeues a free one and grows the pool by expandStep when none is left, and pushBack
 * resets an object and queues it again. cache lists every object ever allocated, while fetchQueue
 * holds only the free ones.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Dratetix {

	public class SimpleCache: IObjectCache {
		
		public delegate ICachable Allocator();
		
		public Allocator allocator;
		
		protected List<ICachable> cache;
		protected Queue<ICachable> fetchQueue;
		
		protected bool initialized = false;
		
		protected int expandStep = 5;
		
		public SimpleCache(Allocator allocator, int step) {
			this.allocator = allocator;
			if (step > 0) {
				this.expandStep = step;
			} else {
				this.expandStep = 5;
			}
		}
		
		public void setAllocator(Allocator allocator) {
			this.allocator = allocator;
		}
		
		public void initialize(int capacity) {
			this.cache = new List<ICachable>(capacity);
			this.fetchQueue = new Queue<ICachable>(capacity);
			
			// With no allocator the pool starts empty, and later expansion still calls the
			// allocator.
			if (this.allocator != null) {
				ICachable obj;
			
				for (int i = 0; i < capacity; i++) {
					obj = this.allocator();
					obj.reset();
					cache.Add(obj);
					fetchQueue.Enqueue(obj);
				}
			}
		}
		
		public void expand(int amount) {
			if (amount > 0) {
				// A positive amount also becomes the new default step; expand(0), as fetch uses
				// it, reuses the last step.
				this.expandStep = amount;
			}

			ICachable obj;
			for (int i = 0; i < this.expandStep; i++) {
				obj = this.allocator();
				obj.reset();
				cache.Add(obj);
				fetchQueue.Enqueue(obj);
			}
		}
		
		public ICachable fetch() {
			if (fetchQueue.Count <= 0) {
				this.expand(0);
			}
			return fetchQueue.Dequeue();
		}
		
		public void pushBack(ICachable obj) {
			obj.reset();
			fetchQueue.Enqueue(obj);
		}
		
		/// <summary>
		/// Only objects reporting IsActive are reset and queued again.
		/// </summary>
		public void reset() {
			foreach (ICachable obj in cache) {
				if (obj.IsActive) {
					obj.reset();
					fetchQueue.Enqueue(obj);
				}
			}
		}
	}
}
