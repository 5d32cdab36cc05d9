// Stand-in for the Adjust install-tracking SDK: calls are accepted and do nothing (the game makes
// them only on Android and iOS).
namespace com.adjust.sdk
{
	public static class Adjust
	{
		public static void appDidLaunch(string appToken, AdjustUtil.AdjustEnvironment environment, AdjustUtil.LogLevel logLevel, bool eventBuffering)
		{
		}

		public static void setEnabled(bool enabled)
		{
		}
	}
}
