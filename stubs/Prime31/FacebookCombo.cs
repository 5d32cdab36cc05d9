// Stand-in for the Prime31 Facebook plugin: sign-in and the share dialog. A login always succeeds
// as the local user; a share prints what would be posted and then reports success.
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public static class FacebookCombo
{
	static bool s_bSessionValid;

	public static void init()
	{
		FacebookManager.init();
	}

	public static bool isSessionValid()
	{
		return s_bSessionValid;
	}

	public static void loginWithReadPermissions(string[] permissions)
	{
		FacebookManager.later(() =>
		{
			s_bSessionValid = true;
			FacebookManager.raiseSessionOpened();
		});
	}

	public static void showFacebookShareDialog(Dictionary<string, object> parameters)
	{
		List<string> fields = new List<string>();
		foreach (KeyValuePair<string, object> field in parameters)
		{
			fields.Add(field.Key + "=" + field.Value);
		}
		Debug.Log("Facebook post: " + string.Join(", ", fields.ToArray()));
		FacebookManager.later(() => FacebookManager.raiseDialogCompleted("fbconnect://success?post_id=local"));
	}
}
