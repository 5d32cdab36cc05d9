// Stand-in for the Prime31 Twitter plugin: the manager object whose Update raises the queued
// Twitter events, one frame after the call that caused them.
using System;
using Prime31;

public class TwitterManager : P31Manager<TwitterManager>
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<object> requestDidFinishEvent;
	// The failure events are never raised: sign-in and posts always succeed here.
#pragma warning disable CS0067
	public static event Action<string> loginFailedEvent;
	public static event Action<string> requestDidFailEvent;
#pragma warning restore CS0067

	internal static void raiseLoginSucceeded(string username)
	{
		if (loginSucceededEvent != null)
		{
			loginSucceededEvent(username);
		}
	}

	internal static void raiseRequestDidFinish(object response)
	{
		if (requestDidFinishEvent != null)
		{
			requestDidFinishEvent(response);
		}
	}
}
