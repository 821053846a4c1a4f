/*
 * Drives a value from fromValue to toValue over duration seconds and leaves the curve to an
 * IAnimator that maps normalized time t in [0, 1] to a value. Each progress call advances time,
 * keeps the previous value and returns the new one; setTime and setPercent jump straight to a
 * position. In looping mode time wraps around the duration instead of being clamped.
 */
using UnityEngine;

namespace Dratetix {
	public class ParamAnimation<T> {

		protected float duration = 1.0f;
		protected float time;

		protected T fromValue;
		protected T toValue;
		protected T current;
		protected T prev;

		protected IAnimator<T> animator;
		
		protected bool looping;
		protected bool done;

		public ParamAnimation(T fromValue, T toValue, float duration, IAnimator<T> animator) {
			this.fromValue = fromValue;
			this.toValue = toValue;
			this.current = default(T);
			this.prev = default(T);
			this.duration = duration;
			this.time = 0;
			this.animator = animator;
		}

		public float Time {
			get {return time;}
		}

		public float Duration {
			get {return duration;}
		}

		public bool Looping {
			get {return looping;} 
			set {looping = value;} 
		}

		public bool Completed {
			// In looping mode time wraps before reaching duration, so this is true only for
			// non-looping runs or an exact setTime.
			get {return time >= duration;} 
		}

		public T CurrentValue {
			get {return current; }
		}

		public T PrevValue {
			get {return prev; }
		}

		/// <summary>
		/// Returns the old animator so a caller can restore it later.
		/// </summary>
		public IAnimator<T> switchAnimator(IAnimator<T> animator) {
			IAnimator<T> result = this.animator;
			this.animator = animator;
			return result;
		}

		public void switchEndPoints() {
			T valTmp = fromValue;
			fromValue = toValue;
			toValue = valTmp;
		}

		public void reset() {
			time = 0;
			done = false;
		}

		public void reset(T newFrom, T newTo, float newDuration) {
			time = 0;
			done = false;
			fromValue = newFrom;
			toValue = newTo;
			duration = newDuration;
		}

		public T progress(float deltaTime) {
			// prev keeps the value from the previous call, exposed as PrevValue.
			prev = current;
			if (looping) {
				time += deltaTime;
				// Example: duration 1, time 0.9, deltaTime 0.3 gives time 0.2, and this frame
				// returns the end value at t = 1.
				if (time > duration) {
					time -= duration;
					current = animator.interpolate(fromValue, toValue, 1.0f);
				} else if (time < 0) {
					time += duration;
					current = animator.interpolate(fromValue, toValue, 0.0f);
				} else {
					current = animator.interpolate(fromValue, toValue, time/duration);
				}
			} else {
				// Clamping keeps t within [0, 1] so the animator never sees an overshoot.
				time = Mathf.Clamp(time + deltaTime, 0.0f, duration);
				current = animator.interpolate(fromValue, toValue, time/duration);
			}
			return current;
		}

		public T setTime(float time) {
			this.time = Mathf.Clamp(time, 0, duration);
			current = animator.interpolate(fromValue, toValue, this.time/duration);
			return current;
		}

		public T setPercent(float percent) {
			// percent 0.5 with duration 2 sets time to 1.
			this.time = this.duration * Mathf.Clamp(percent, 0, 1);
			current = animator.interpolate(fromValue, toValue, time/duration);
			return current;
		}
	}
}
