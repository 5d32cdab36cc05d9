// Stand-in for the Prime31 social plugins: the queue the manager objects use to raise an event
// one frame after the call that caused it, as the real services answer later.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	internal class P31EventQueue
	{
		readonly List<KeyValuePair<int, Action>> m_pending = new List<KeyValuePair<int, Action>>();

		public void add(Action action)
		{
			m_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
		}

		// Runs what was queued in an earlier frame; what those actions queue waits for the next.
		public void deliver()
		{
			List<Action> due = new List<Action>();
			for (int i = 0; i < m_pending.Count; i++)
			{
				if (m_pending[i].Key < Time.frameCount)
				{
					due.Add(m_pending[i].Value);
					m_pending.RemoveAt(i--);
				}
			}
			foreach (Action action in due)
			{
				action();
			}
		}
	}
}
