using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// J24: the folding sandbox (PaperCraft) through the host. Screen 768 x 1024, camera size 4:
/// world x = (px - 384) / 128, y = (py - 512) / 128, so the 6 x 6 sheet spans px 0..768, 128..896.
/// The GUI strip is px x < 107.5; its buttons (screen y from the bottom): Switch input 870,
/// Reset 758, Undo 645.
public class SandboxTests
{
	const string c_center = "tap 384 512\n";	// moves the pointer over the sheet, where keys count

	/// The sizes R logged, to two decimals.
	static double[] sizes(string output)
	{
		return Regex.Matches(output, @"Current size is: ([0-9.]+)")
			.Select(m => System.Math.Round(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), 2)).ToArray();
	}

	static string run(string script)
	{
		return HostRun.Run(script, "sandbox");
	}

	[Fact]
	public void LeftDragFromTheTopEdgeFoldsTheSheetInHalfTowardThePointer()
	{
		// Fold the top half down; then fold the left half over and press at (-0.6, 0.3), beside its
		// top-left corner (0, 0): the drag starts from that corner, as a press on it does (7.37), not
		// from (-0.6, 0) off the paper.
		string output = run(c_center + "key R\ndrag 384 896 384 128\n" + c_center + "key R\nscreen\n"
			+ "rdrag 384 200 384 400\ndrag 307 550 576 256\ntap 450 300\nkey R\n");
		Assert.Equal(new[] { 36.0, 18, 7.37 }, sizes(output));
		Assert.Contains("PaperCraft mesh -3,-3 .. 3,0", output);
	}

	[Fact]
	public void RightDragFoldsAlongTheDrawnLine()
	{
		// Undone and drawn slightly tilted, the line still folds its left side over to the right.
		string output = run("rdrag 384 200 384 800\n" + c_center + "key R\nscreen\ntap 50 645\nrdrag 380 200 388 800\nscreen\n");
		Assert.Equal(new[] { 18.0 }, sizes(output));
		Assert.Contains("PaperCraft mesh 0,-3 .. 3,3", output);
		Assert.Contains("PaperCraft mesh -0.04,-3.08 .. 3.08,3", output);
	}

	[Fact]
	public void UndoTakesTheLastFoldBackAndResetBringsTheSquareBack()
	{
		// Undo with no history is disabled; then fold twice, undo one, reset, undo is disabled again.
		string output = run("tap 50 645\ndrag 384 896 384 128\nrdrag 384 200 384 800\n" + c_center + "key R\n"
			+ "tap 50 645\n" + c_center + "key R\ntap 50 758\n" + c_center + "key R\ntap 50 645\n" + c_center + "key R\nscreen\n");
		Assert.Equal(new[] { 9.0, 18, 36, 36 }, sizes(output));
		Assert.Contains("PaperCraft mesh -3,-3 .. 3,3", output);
	}

	[Fact]
	public void InputInsideTheStripNeverFoldsNorReadsKeys()
	{
		// Switch input only remaps touches; the mouse drags and keys in the strip stay ignored.
		string output = run("tap 50 870\ndrag 50 896 50 128\ndrag 60 512 600 512\nrdrag 50 200 50 800\ntap 50 300\nkey R\nkey Q\n"
			+ c_center + "key R\nscreen\n");
		Assert.Equal(new[] { 36.0 }, sizes(output));
		Assert.DoesNotContain("Is on the paper", output);
		Assert.Contains("PaperCraft mesh -3,-3 .. 3,3", output);
	}

	[Fact]
	public void KeysQWETLogOnPaperCombinedOutlineNormalMeshAndUnpause()
	{
		// W shows the combined outline, which a later fold does not redraw; E shows the folded mesh.
		// Q at world (1.69, 0.69) on the sheet, then (0, 3.8) above it, then the centre, on a diagonal.
		string output = run("tap 600 600\nkey Q\ntap 384 1000\nkey Q\n" + c_center + "key Q\nkey W\n"
			+ "rdrag 384 200 384 800\nscreen\n" + c_center + "key E\nscreen\nkey T\n");
		Assert.Equal(2, Regex.Matches(output, "Is on the paper: True").Count);
		Assert.Contains("Is on the paper: False", output);
		Assert.Contains("captain planet", output);
		Assert.Equal(4, Regex.Matches(output, "Vert: ").Count);
		string[] screens = output.Split("--- screen ---");
		Assert.Contains("PaperCraft mesh -3,-3 .. 3,3", screens[1]);
		Assert.Contains("PaperCraft mesh 0,-3 .. 3,3", screens[2]);
		Assert.Contains("Unpause", output);
	}
}
