// Stand-in for the Prime31 Facebook plugin: the manager object whose Update raises the queued
// Facebook events, one frame after the call that caused them.
using System;

namespace Prime31
{
	public class FacebookManager : P31Manager<FacebookManager>
	{
		public static event Action sessionOpenedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;
		// The failure events are never raised: sign-in and posts always succeed here.
#pragma warning disable CS0067
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<P31Error> dialogFailedEvent;
#pragma warning restore CS0067

		internal static void raiseSessionOpened()
		{
			if (sessionOpenedEvent != null)
			{
				sessionOpenedEvent();
			}
		}

		internal static void raiseDialogCompleted(string url)
		{
			if (dialogCompletedWithUrlEvent != null)
			{
				dialogCompletedWithUrlEvent(url);
			}
		}
	}
}
