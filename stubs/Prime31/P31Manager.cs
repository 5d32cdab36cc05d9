// Stand-in for the Prime31 social plugins: the base of the manager objects, whose Update raises an
// event one frame after the call that caused it, as the real services answer later.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public abstract class P31Manager<T> : MonoBehaviour where T : P31Manager<T>
	{
		static T s_instance;
		static readonly List<KeyValuePair<int, Action>> s_pending = new List<KeyValuePair<int, Action>>();

		internal static void init()
		{
			if (s_instance == null)
			{
				s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
		}

		internal static void later(Action action)
		{
			init();
			s_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
		}

		// Runs what was queued in an earlier frame; what those actions queue waits for the next.
		void Update()
		{
			List<Action> due = new List<Action>();
			for (int i = 0; i < s_pending.Count; i++)
			{
				if (s_pending[i].Key < Time.frameCount)
				{
					due.Add(s_pending[i].Value);
					s_pending.RemoveAt(i--);
				}
			}
			foreach (Action action in due)
			{
				action();
			}
		}
	}
}
