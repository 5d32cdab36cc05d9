// Stand-in for the Prime31 Twitter plugin: sign-in and status updates. A login always succeeds as
// the local user; a status update prints what would be posted and then reports success.
using System;
using UnityEngine;

public static class TwitterCombo
{
	static bool s_bLoggedIn;

	public static void init(string consumerKey, string consumerSecret)
	{
		TwitterManager.init();
	}

	public static bool isLoggedIn()
	{
		return s_bLoggedIn;
	}

	public static void showLoginDialog()
	{
		TwitterManager.later(() =>
		{
			s_bLoggedIn = true;
			TwitterManager.raiseLoginSucceeded(Environment.UserName);
		});
	}

	public static void postStatusUpdate(string status, string pathToImage)
	{
		Debug.Log("Twitter post: " + status + (string.IsNullOrEmpty(pathToImage) ? "" : " [image " + pathToImage + "]"));
		TwitterManager.later(() => TwitterManager.raiseRequestDidFinish(status));
	}
}
