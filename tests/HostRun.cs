using System.Diagnostics;
using System.IO;
using Xunit;

/// Runs the host program in a fresh process and working directory on a script; a run that
/// prints an exception fails.
public static class HostRun
{
	public static string NewDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "foldtest_" + Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string script, string scene = "game", string dir = null)
	{
		string host = Path.Combine(System.AppContext.BaseDirectory, "Host.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + host + "\" --scene " + scene)
		{
			WorkingDirectory = dir ?? NewDir(),
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		using (Process p = Process.Start(info))
		{
			p.StandardInput.Write(script);
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
			p.WaitForExit();
			Assert.DoesNotContain("Exception", output);
			return output;
		}
	}
}
