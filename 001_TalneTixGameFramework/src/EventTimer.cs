/*
 * A GameObject that runs each callback once at its set time after Start. Time is counted by adding
 * each update's elapsed game time, and Reset stops the clock and re-arms every event.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
	public class EventTimer : GameObject
	{
		public EventTimer(string name, GameObject parent) : base(name, parent)
		{
			m_Events = new List<ScheduledEvent>();
			UpdateableComponent update = new UpdateableComponent(OnUpdate);
			AddComponent(update);
			Reset();
		}

		public EventTimer(GameObject parent) : this("EventTimer", parent) {}

		public void At(float secondsSinceStart, Action eventAction)
		{
			m_Events.Add(new ScheduledEvent(secondsSinceStart, eventAction));
		}

		public void Reset()
		{
			// A negative time marks the timer as stopped, so OnUpdate does nothing until Start is
			// called.
			m_AccumulatedTime = -1.0f;
			for(int i = 0; i < m_Events.Count; i++)
			{
				m_Events[i].IsFired = false;
			}
		}

		public void Start()
		{
			if(m_AccumulatedTime < 0.0f)
			{
				m_AccumulatedTime = 0.0f;
			}
		}

		private void OnUpdate(GameTime gameTime)
		{
			if(m_AccumulatedTime < 0.0f)
			{
				return;
			}

			for(int i = 0; i < m_Events.Count; i++)
			{
				// Events are checked before this frame's time is added, so an event scheduled at 0
				// fires on the first update after Start. An event with a null Action is never
				// fired or marked.
				if(!m_Events[i].IsFired && m_Events[i].Time <= m_AccumulatedTime && m_Events[i].Action != null)
				{
					m_Events[i].Action();
					m_Events[i].IsFired = true;
				}
			}

			m_AccumulatedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		}

		private float m_AccumulatedTime;
		private List<ScheduledEvent> m_Events;
	}
}
