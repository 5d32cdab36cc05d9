// Stand-in for the Adjust install-tracking SDK: the settings named in its launch call.
namespace com.adjust.sdk
{
	public static class AdjustUtil
	{
		public enum AdjustEnvironment { Sandbox, Production }
		public enum LogLevel { Verbose, Info, Error }
	}
}
