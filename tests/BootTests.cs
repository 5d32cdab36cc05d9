/*
 * Starts the host in a fresh directory, waits a second, prints the screen and checks the pack
 * view: its fixed controls, pack 0's open tile, the listed locked tiles, pack 0's first label and
 * the tracked progress line.
 */
using Xunit;

/// J1: the game boots to its pack view.
public class BootTests
{
	[Fact]
	public void BootShowsThePackViewWithPackZeroOpen()
	{
		string output = HostRun.Run("wait 1\nscreen\n");
		foreach (string name in new[] { "PackViewTitle", "PackViewContinue", "PackViewFacebookLike", "PackViewTwitterLike", "PackViewOptions", "PackViewElement0Border" })
		{
			Assert.Contains(name + " <", output);
		}
		foreach (int locked in new[] { 1, 2, 3, 4, 5, 6, 9, 12 })
		{
			Assert.Contains("PackViewLocked" + locked + "Border", output);
		}
		// Pack 1 is locked on a fresh run, so no open tile is printed for it.
		Assert.DoesNotContain("PackViewElement1Border", output);
		Assert.Contains("PackViewElementLevelLabel0 \"Triangle\"", output);
		Assert.Contains("PackViewElement0_5 ", output);
		Assert.Contains("GA <progress>:<pack_0> -1", output);
	}
}
