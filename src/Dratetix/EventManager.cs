/*
 * Keeps named-event subscriptions and countdown timers. register with an EventName adds a handler
 * to that name's set, and trigger calls each handler in the set. register with a duration creates
 * a one-shot timer with a new id. The owner calls checkTimers with each frame's elapsed time; it
 * advances enabled timers that have not fired yet and calls each one's handler once its ticks
 * reach the duration. resetTimer rearms a timer, and pauseTimer and resumeTimer freeze and resume
 * its progress.
 */
using System;
using System.Collections.Generic;

namespace Dratetix
{
	public class EventManager
	{
		public delegate void EventHandler(object sender, object args);

		protected class TimerDesc
		{
			public int id;
			public float duration;
			public float ticks;
			public bool triggered;
			public bool enabled;
			public EventHandler handler;
			
			public TimerDesc(int id, float duration, EventHandler handler)
			{
				this.id = id;
				this.duration = duration;
				this.handler = handler;
				
				this.ticks = 0.0f;
				this.triggered = false;
				this.enabled = true;
			}
		}
		
		/// <summary>
		/// A HashSet per name means registering the same delegate twice still gives a single call
		/// per trigger.
		/// </summary>
		protected Dictionary<EventName, HashSet<EventHandler>> handlers;
		protected Dictionary<int, TimerDesc> timerHandlers;
		protected int timerTop;
		
		private Dictionary<int, TimerDesc>.ValueCollection tempTimers;
		
		public EventManager()
		{
			this.handlers = new Dictionary<EventName, HashSet<EventHandler>>();
			this.timerHandlers = new Dictionary<int, TimerDesc>();
		}
		
		public void register(EventName name, EventHandler handler)
		{
			if (!handlers.ContainsKey(name))
			{
				handlers[name] = new HashSet<EventHandler>();
			}
			handlers[name].Add(handler);
		}
		
		public int register(float duration, EventHandler handler)
		{
			// Ids start at 0 and only increase; unregistering a timer never frees its id for
			// reuse.
			timerHandlers[timerTop] = new TimerDesc(timerTop, duration, handler);
			return timerTop++;
		}
		
		public void unregister(EventName name, EventHandler handler)
		{
			if (handlers.ContainsKey(name))
			{
				handlers[name].Remove(handler);
			}
		}
		
		public void unregister(int timerId)
		{
			if (timerHandlers.ContainsKey(timerId))
			{
				timerHandlers.Remove(timerId);
			}
		}
		
		public void trigger(EventName name, object sender = null, object args = null)
		{
			if (handlers.ContainsKey(name))
			{
				// Handlers run in no guaranteed order. A handler must not register or unregister
				// handlers for the same name during this loop, because changing a HashSet while it
				// is being enumerated throws.
				foreach (EventHandler han in handlers[name])
				{
					han(sender, args);
				}
			}
		}
		
		public void checkTimers(float deltaTime)
		{
			tempTimers = timerHandlers.Values;
			foreach (TimerDesc timer in tempTimers)
			{
				if (timer.enabled && !timer.triggered)
				{
					timer.ticks += deltaTime;
					// With a duration of 2 and deltas of 0.5, the handler fires on the fourth
					// call, and later calls skip the timer until resetTimer.
					if (timer.ticks >= timer.duration)
					{
						// The handler receives the timer id as sender and null args, so one
						// handler can serve several timers.
						timer.handler(timer.id, null);
						timer.triggered = true;
					}
				}
			}
		}
		
		public void resetTimer(int timerId)
		{
			if (timerHandlers.ContainsKey(timerId))
			{
				// Rearming clears progress and re-enables the timer, even if it was paused.
				timerHandlers[timerId].triggered = false;
				timerHandlers[timerId].enabled = true;
				timerHandlers[timerId].ticks = 0.0f;
			}
		}
		
		public void pauseTimer(int timerId)
		{
			if (timerHandlers.ContainsKey(timerId))
			{
				timerHandlers[timerId].enabled = false;
			}
		}
		
		public void resumeTimer(int timerId)
		{
			if (timerHandlers.ContainsKey(timerId))
			{
				timerHandlers[timerId].enabled = true;
			}
		}
		
		public int getHandlerCount(EventName name)
		{
			if (handlers.ContainsKey(name))
			{
				return handlers[name].Count;
			}
			return 0;
		}
	}
}
