/*
 * Checks Polygon2D cutting, mirroring and union, then PaperSheet2D folding and rotating, then
 * PaperCraft2D scoring, all on the 2 x 2 square centred on the origin. The collection makes xunit
 * run these tests one at a time with other classes in it that create engine objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The fold geometry the fold screen and the sandbox rest on.
[Collection("Engine objects")]
public class GeometryTests
{
	/// <summary>
	/// Corners run counterclockwise from (-1, -1); the area is 4.
	/// </summary>
	static readonly Vector2[] s_square = { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };

	[Fact]
	public void CutSplitsSquareIntoTwoHalvesSharingTheSeam()
	{
		// The cut is x = 0; each half is 1 x 2, area 2, and both keep the seam's ends as vertices.
		Polygon2D[] halves = new Polygon2D(s_square).cut(new Line2D(new Vector2(0, -1), new Vector2(0, 1)));
		Assert.Equal(2, halves.Length);
		Assert.All(halves, h => Assert.Equal(2f, h.AreaSize, 3));
		Assert.All(halves, h => Assert.True(h.find(new Vector2(0, 1)) >= 0 && h.find(new Vector2(0, -1)) >= 0));
	}

	[Fact]
	public void MirrorReflectsAcrossTheAxisAndKeepsTheWinding()
	{
		// Counterclockwise: (0.5, 0), (1, 0), (1, 1).
		Polygon2D triangle = new Polygon2D(new[] { new Vector2(0.5f, 0), new Vector2(1, 0), new Vector2(1, 1) });
		Polygon2D mirrored = triangle.mirror(new Line2D(new Vector2(0, -1), new Vector2(0, 1)));
		Assert.True(mirrored.find(new Vector2(-0.5f, 0)) >= 0 && mirrored.find(new Vector2(-1, 1)) >= 0);
		Assert.Equal(triangle.AreaSize, mirrored.AreaSize, 3);
		// Reflecting x to -x alone would turn the order clockwise, so a positive Clipper area
		// shows the mirror restores the winding.
		Assert.True(ClipperLib.Clipper.Area((System.Collections.Generic.List<ClipperLib.IntPoint>)mirrored) > 0);
	}

	[Fact]
	public void AddingSquaresMergesOverlappingOnesAndThrowsForApartOnes()
	{
		Polygon2D shifted = new Polygon2D(s_square.Select(v => v + new Vector2(1, 0)).ToArray());
		// Shifted by 1, the squares overlap in a 1 x 2 strip: 4 + 4 - 2 = 6.
		Assert.Equal(6f, (new Polygon2D(s_square) + shifted).AreaSize, 3);
		Polygon2D apart = new Polygon2D(s_square.Select(v => v + new Vector2(3, 0)).ToArray());
		// Shifted by 3 they leave a gap of 1, and + throws.
		Assert.Throws<Polygon2D.PolyException>(() => new Polygon2D(s_square) + apart);
	}

	[Fact]
	public void FoldsInHalfThenFoldsACornerOver()
	{
		PaperSheet2D sheet = new PaperSheet2D(s_square);
		Assert.Equal(4f, sheet.CurrentSize, 2);
		// Folding along x = 0 toward (-1, 0) lays the right half on the left, so area 2 remains
		// and no vertex lies right of x = 0, within 0.001.
		sheet.fold(new Line2D(new Vector2(0, -1), new Vector2(0, 1)), new Vector2(-1, 0));
		Assert.Equal(2f, sheet.CurrentSize, 2);
		Assert.True(sheet.Polygons.All(p => Enumerable.Range(0, p.VertexCount).All(i => p[i].x <= 0.001f)));
		// The corner below y = x lands inside the rest: 2 - 0.5.
		sheet.fold(new Line2D(new Vector2(-1, -1), new Vector2(0, 0)), new Vector2(-1, 1));
		Assert.Equal(1.5f, sheet.CurrentSize, 2);
		// Turned half round the origin, the folded paper lies right of x = 0, and so does its mesh.
		Assert.Equal(-1f, sheet.PaperMesh.bounds.min.x, 2);
		sheet.rotate(180, Vector2.zero);
		Assert.Equal(0f, sheet.PaperMesh.bounds.min.x, 2);
	}

	[Fact]
	public void ScoreIsTargetOverUnionTimesPaperOverUnion()
	{
		Vector2[][] leftHalf = { new[] { new Vector2(-1, -1), new Vector2(0, -1), new Vector2(0, 1), new Vector2(-1, 1) } };
		PaperCraft2D exact = new PaperCraft2D(leftHalf, s_square);
		// Moving (1, 0) onto (-1, 0) folds at x = 0, midway between them, leaving exactly the
		// left-half target: 2/2 * 2/2 = 1.
		Assert.True(exact.fold(new Vector2(1, 0), new Vector2(-1, 0)));
		Assert.Equal(1f, exact.Percent, 3);

		// Folding at x = 0.5 leaves paper [-1, 0.5]: area 3 = union, target 2, so 2/3 * 3/3.
		PaperCraft2D partial = new PaperCraft2D(leftHalf, s_square);
		partial.fold(new Vector2(1, 0), new Vector2(0, 0));
		Assert.Equal(2f / 3f, partial.Percent, 3);
	}
}
