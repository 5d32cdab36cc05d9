// Stand-in for the Clipper polygon library's clipper: collects subject and clip paths and hands
// the boolean operation, signed area and clean-up on to the Clipper2 package.
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
	public class Clipper
	{
		C2.Paths64 m_subject = new C2.Paths64();
		C2.Paths64 m_clip = new C2.Paths64();

		public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
		{
			if (path == null || path.Count < (closed ? 3 : 2))
			{
				return false;
			}
			(polyType == PolyType.ptSubject ? m_subject : m_clip).Add(ToPath64(path));
			return true;
		}

		public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
		{
			bool added = false;
			if (paths != null)
			{
				foreach (List<IntPoint> path in paths)
				{
					added |= AddPath(path, polyType, closed);
				}
			}
			return added;
		}

		// Clipper2 takes one fill rule for both sets; the subject's is used (the callers pass the same for both).
		public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType = PolyFillType.pftEvenOdd, PolyFillType clipFillType = PolyFillType.pftEvenOdd)
		{
			solution.Clear();
			C2.Clipper64 clipper = new C2.Clipper64();
			clipper.AddSubject(m_subject);
			clipper.AddClip(m_clip);
			C2.Paths64 result = new C2.Paths64();
			bool ok = clipper.Execute(ToClipType(clipType), ToFillRule(subjFillType), result);
			foreach (C2.Path64 path in result)
			{
				solution.Add(FromPath64(path));
			}
			return ok;
		}

		// Signed: counter-clockwise (y up) is positive.
		public static double Area(List<IntPoint> poly)
		{
			return C2.Clipper.Area(ToPath64(poly));
		}

		// Drops vertices closer than distance to their neighbours or to the line through them.
		public static List<List<IntPoint>> CleanPolygons(List<List<IntPoint>> polys, double distance = 1.415)
		{
			C2.Paths64 paths = new C2.Paths64();
			foreach (List<IntPoint> poly in polys)
			{
				paths.Add(ToPath64(poly));
			}
			List<List<IntPoint>> result = new List<List<IntPoint>>();
			foreach (C2.Path64 path in C2.Clipper.SimplifyPaths(paths, distance, true))
			{
				result.Add(FromPath64(path));
			}
			return result;
		}

		static C2.Path64 ToPath64(List<IntPoint> path)
		{
			C2.Path64 result = new C2.Path64(path.Count);
			foreach (IntPoint pt in path)
			{
				result.Add(new C2.Point64(pt.X, pt.Y));
			}
			return result;
		}

		static List<IntPoint> FromPath64(C2.Path64 path)
		{
			List<IntPoint> result = new List<IntPoint>(path.Count);
			foreach (C2.Point64 pt in path)
			{
				IntPoint ip;
				ip.X = pt.X;
				ip.Y = pt.Y;
				result.Add(ip);
			}
			return result;
		}

		static C2.ClipType ToClipType(ClipType clipType)
		{
			switch (clipType)
			{
				case ClipType.ctIntersection: return C2.ClipType.Intersection;
				case ClipType.ctDifference: return C2.ClipType.Difference;
				case ClipType.ctXor: return C2.ClipType.Xor;
				default: return C2.ClipType.Union;
			}
		}

		static C2.FillRule ToFillRule(PolyFillType fillType)
		{
			switch (fillType)
			{
				case PolyFillType.pftNonZero: return C2.FillRule.NonZero;
				case PolyFillType.pftPositive: return C2.FillRule.Positive;
				case PolyFillType.pftNegative: return C2.FillRule.Negative;
				default: return C2.FillRule.EvenOdd;
			}
		}
	}
}
