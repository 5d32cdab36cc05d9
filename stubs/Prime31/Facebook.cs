// Stand-in for the Prime31 Facebook plugin: graph requests. "me" answers with the local user.
using System;

namespace Prime31
{
	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		public void getMe(Action<string, FacebookMeResult> completionHandler)
		{
			FacebookMeResult me = new FacebookMeResult();
			me.name = Environment.UserName;
			FacebookManager.later(() => completionHandler("{\"name\":\"" + me.name + "\"}", me));
		}
	}

	public class FacebookMeResult
	{
		public string name;
	}

	public class P31Error
	{
	}
}
