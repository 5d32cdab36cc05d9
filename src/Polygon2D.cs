/*
 * Holds a 2D polygon as a vertex list with a parallel UV list, where index i of both belongs to
 * the same corner, plus a flipped flag that copies and cut pieces inherit. Cutting by a Line2D
 * splits the corners into two pieces and interpolates UVs at the crossings; side tests, mirroring
 * and rotation read or rewrite the corners. An ear-clipping triangulation backs point-in-polygon
 * tests, area and the Triangles output. Unions go through Clipper: corners are scaled by c_iRound
 * into integer points and divided back afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ClipperLib;

public class Polygon2D : IFormattable
{
	public class PolyException : Exception
	{
		public PolyException(string message): base(message)
		{

		}
	}

	/// <summary>
	/// Scale between float coordinates and Clipper's integer points: (1.5, -0.25) becomes
	/// IntPoint(1500, -250) and back, so detail finer than 0.001 does not survive a union.
	/// </summary>
	const int c_iRound = 1000;

	private List<Vector2> verteces;
	/// <summary>
	/// Kept the same length as verteces by every Add and by clean; rotate moves only the positions,
	/// so UVs stay where they were.
	/// </summary>
	private List<Vector2> uvMap;
	/// <summary>
	/// Changed only by flip; no geometry in this class reads it, but copies and cut pieces inherit
	/// it.
	/// </summary>
	private bool m_bFlipped;

	//--------------------------------------------------------
	public Polygon2D(Vector2[] v2Verteces)
	{
		verteces = new List<Vector2>(v2Verteces);
		// With no separate UVs given, each corner's UV starts equal to its own position.
		uvMap = new List<Vector2>(v2Verteces);
		m_bFlipped = false;
	}
	//--------------------------------------------------------
	public Polygon2D(Polygon2D originalPoly)
	{
		verteces = new List<Vector2>(originalPoly.verteces);
		uvMap = new List<Vector2>(originalPoly.uvMap);
		m_bFlipped = originalPoly.m_bFlipped;
	}

	//---------------------------------------------------
	public Polygon2D(List<IntPoint> path, bool withUV = true):this()
	{
		// A null path, as passed by the list constructor for an empty list, leaves the polygon
		// empty.
		if(path != null)
		{
			for(int i = 0; i < path.Count; i++)
			{
				Vector2 v2TempVertex = new Vector2((float)(path[i].X)/c_iRound, (float)(path[i].Y)/c_iRound);
				// With withUV false every UV is zero; otherwise the UV repeats the scaled
				// position.
				this.Add(v2TempVertex, withUV ? v2TempVertex : Vector2.zero);
			}
		}
	}
	//---------------------------------------------------
	public Polygon2D(List<List<IntPoint>> paths, bool withUV = true):this(paths.Count > 0 ? paths[0] : null, withUV)
	{
	}
	//--------------------------------------------------------
	public Polygon2D():this(new Vector2[0])
	{

	}

	public void Add(Vector2 v2Vertex, Vector2 v2UVCoordinate, bool addFront = false)
	{
		if(addFront)
		{
			// Inserting at the front of both lists keeps each corner paired with its UV; repeated
			// use reverses the order, as mirror relies on.
			verteces.Insert(0, v2Vertex);
			uvMap.Insert(0, v2UVCoordinate);
		}
		else
		{
			verteces.Add(v2Vertex);
			uvMap.Add(v2UVCoordinate);
		}
	}
	public void Add(Vector2 v2Vertex, bool addFront = false)
	{
		Add(v2Vertex, v2Vertex, addFront);
	}

	//---------------------------------------------------
	public void flip()
	{
		m_bFlipped = !m_bFlipped;
	}

	//---------------------------------------------------
	public Polygon2D[] cut(Line2D cutLine)
	{
		// Walks the outline once, sorting each corner into the left or right piece by its test
		// against the line. Between corners it adds each edge's crossing point to both pieces, so
		// each piece stays a closed outline in the original order.
		List<Polygon2D> polyRetList = new List<Polygon2D>();
		
		Polygon2D polyLeft = new Polygon2D();
		Polygon2D polyRight = new Polygon2D();
		
		for(int i = 0; i < this.VertexCount; i++)
		{
			// A corner counted as on the line goes to both pieces, where it becomes a shared
			// corner of the cut.
			if(this[i] == cutLine)
			{
				polyLeft.Add(this[i], uvMap[i]);
				polyRight.Add(this[i], uvMap[i]);
			}
			else if(this[i] < cutLine)
			{
				polyLeft.Add(this[i], uvMap[i]);
			}
			else
			{
				polyRight.Add(this[i], uvMap[i]);
			}
			
			// this[i + 1] wraps to corner 0 on the last pass, so the closing edge is tested too.
			Line2D edge = new Line2D(this[i], this[i + 1]);
			
			// An edge comparing equal to the cut line gives no single crossing, so it is skipped;
			// its corners were already placed by the tests above.
			if(edge == cutLine)
			{
				continue;
			}
			Vector2 v2Intersection = cutLine & edge;
			
			// isBetween excludes the edge's ends, so a crossing exactly at a corner is left to the
			// corner test above and not added twice.
			if(isBetween(v2Intersection, this[i], this[i + 1]))
			{
				Vector2 v2UVSecond = uvMap[(i + 1) % uvMap.Count];
				
				// The UV is interpolated by the distance fraction along the edge. A crossing at
				// (1,0) on edge (0,0)-(4,0) gives 0.25, so UVs (0,0) and (1,0) yield (0.25,0).
				float edgeFraction = (v2Intersection - this[i]).magnitude / (this[i + 1] - this[i]).magnitude;
				Vector2 v2UVNew = uvMap[i] + ((v2UVSecond - uvMap[i]) * edgeFraction);
				
				polyLeft.Add(v2Intersection, v2UVNew);
				polyRight.Add(v2Intersection, v2UVNew);
			}
		}
		
		// Cleaning followed by isValid drops a piece with fewer than three corners, so the result
		// holds zero, one or two polygons.
		polyLeft.clean();
		polyRight.clean();
		
		if(m_bFlipped)
		{
			polyLeft.flip();
			polyRight.flip();
		}
		
		if(polyLeft.isValid())
		{
			polyRetList.Add(polyLeft);
		}
		
		if(polyRight.isValid())
		{
			polyRetList.Add(polyRight);
		}
		
		return polyRetList.ToArray();
	}

	//---------------------------------------------------
	public Polygon2D mirror(Line2D mirrorAxis)
	{
		Polygon2D polyRet = new Polygon2D();
		
		for(int i = 0; i < verteces.Count; i++)
		{
			// Inserting each mapped corner at the front lists the result in reverse corner order.
			// UVs are copied unchanged, and the flipped flag is not carried over.
			polyRet.Add(mirrorAxis % verteces[i], uvMap[i], true);
		}
		
		return polyRet;
	}

	// FIND THE SIDE OF A LINE WITH THE MAJORITY OF THE POLYGON VERTECES
	public enum SECTION
	{
		/// <summary>
		/// slice means the corners lie on both sides of the line.
		/// </summary>
		slice,
		left,
		above,

		right,
		below,

		error,
	}

	//---------------------------------------------------
	public SECTION findSideOfLine(Line2D comparisonAxis)
	{
		// Each flag starts true and is ANDed per corner; a vertical axis can keep only left or
		// right, any other axis only above or below. A corner on the line passes both >= and <=,
		// so a polygon lying wholly on the line reports left for a vertical axis and above
		// otherwise. An empty polygon skips the loop and reports left.
		bool onlyBelow = true;
		bool onlyAbove = true;
		bool onlyRight = true;
		bool onlyLeft = true;

		for(int i = 0; i < verteces.Count; i ++)
		{
			if(comparisonAxis.isVertical())
			{
				onlyAbove = false;
				onlyBelow = false;

				onlyRight &= verteces[i] >= comparisonAxis;
				onlyLeft &= verteces[i] <= comparisonAxis;
			}
			else
			{
				onlyLeft = false;
				onlyRight = false;

				onlyAbove &= verteces[i] >= comparisonAxis;
				onlyBelow &= verteces[i] <= comparisonAxis;
			}
		}

		if(onlyLeft)
		{
			return SECTION.left;
		}
		else if(onlyRight)
		{
			return SECTION.right;
		}
		else if(onlyAbove)
		{
			return SECTION.above;
		}
		else if(onlyBelow)
		{
			return SECTION.below;
		}
		
		return SECTION.slice;
	}

	//---------------------------------------------------
	public SECTION findSideOfLineSimple(Line2D comparisonAxis)
	{
		// Weighs corners by distance rather than requiring all on one side. For a vertical axis
		// each corner adds its horizontal distance from x = Translation to its side. Otherwise it
		// adds its vertical distance from y = Incline·x + Translation, with corners below the line
		// counted in leftCounter. Corners at x 0, 3 and 3 against x = 2 give 2 against 2, a tie,
		// so slice; an empty polygon also gives slice.
		float leftCounter = 0;
		float rightCounter = 0;

		if(comparisonAxis.isVertical())
		{
			for(int i = 0; i < verteces.Count; i ++)
			{
				if(comparisonAxis.Translation > verteces[i].x)
				{
					leftCounter += Mathf.Abs(comparisonAxis.Translation - verteces[i].x);
				}
				else if(comparisonAxis.Translation < verteces[i].x)
				{
					rightCounter += Mathf.Abs(comparisonAxis.Translation - verteces[i].x);
				}
			}
			if(leftCounter > rightCounter)
			{
				return SECTION.left;
			}
			else if(leftCounter < rightCounter)
			{
				return SECTION.right;
			}
		}
		else
		{
			for(int i = 0; i < verteces.Count; i ++)
			{
				float d = verteces[i].x * comparisonAxis.Incline + comparisonAxis.Translation;

				if(d > verteces[i].y)
				{
					leftCounter += Mathf.Abs(d - verteces[i].y);
				}
				else if(d < verteces[i].y)
				{
					rightCounter += Mathf.Abs(d - verteces[i].y);
				}
			}
			if(leftCounter > rightCounter)
			{
				return SECTION.below;
			}
			else if(leftCounter < rightCounter)
			{
				return SECTION.above;
			}
		}

		return SECTION.slice;
	}

	//---------------------------------------------------
	public Vector2 findPointOnClosestEdge(Vector2 point)
	{
		// Returns point itself if the polygon has no corners; on equal distances the earlier edge
		// wins.
		Vector2 v2RetPoint = point;
		float shortestDistance = float.MaxValue;
		
		for(int i = 0; i < verteces.Count; i++)
		{
			Vector2 second = verteces[(i + 1)%verteces.Count];
			
			Line2D lineToCheck = new Line2D(verteces[i], second);
			
			// Result of ^ is the point on this edge's line closest to point; a foot beyond the edge's
			// ends is replaced by the nearer corner, so the result stays on the outline.
			Vector2 tempClosestPoint = lineToCheck ^ point;
			if(!isBetween(tempClosestPoint, verteces[i], second, true, true))
				tempClosestPoint = (verteces[i] - point).magnitude < (second - point).magnitude ? verteces[i] : second;
			
			float dist = (tempClosestPoint - point).magnitude;
			
			if(dist < shortestDistance)
			{
				shortestDistance = dist;
				v2RetPoint = tempClosestPoint;
			}
		}
		
		return v2RetPoint;
	}

	//---------------------------------------------------
	public bool isPointInside(Vector2 v2Point)
	{
		// Triangulates again on each call; fewer than three corners give no triangles and so
		// false.
		int[] iTriangles = this.triangulate();
		int localTriangleCount = iTriangles.Length / 3;

		for(int i = 0; i < localTriangleCount; i++)
		{
			int triangleStart = i * 3;

			if(PointInTriangle(verteces[iTriangles[triangleStart]], verteces[iTriangles[triangleStart + 1]], verteces[iTriangles[triangleStart + 2]], v2Point))
				return true;
		}

		return false;
	}
	//---------------------------------------------------
	public bool checkIntersectionWith(Polygon2D other)
	{
		// Counts, over every pair of corners i and j, either equal corners or a crossing of edge i
		// with edge j strictly inside both. True needs at least two hits, so touching at a single
		// point does not count.
		int coincidenceCount = 0;
		
		for(int i = 0; i < verteces.Count; i++)
		{
			Line2D edgeA = new Line2D(this[i], this[i + 1]);
			
			for(int j = 0; j < other.verteces.Count; j++)
			{
				// Equal corners are counted in place of the edge test for that pair.
				if(verteces[i] == other.verteces[j])
				{
					coincidenceCount ++;
					continue;
				}
				Line2D edgeB = new Line2D(other[j], other[j + 1]);
				
				if(edgeA == edgeB)
				{
					continue;
				}
				
				Vector2 v2Intersection = edgeA & edgeB;
				
				if(isBetween(v2Intersection, this[i], this[i + 1]) && isBetween(v2Intersection, other[j], other[j + 1]))
				{
					coincidenceCount ++;
				}
			}
		}

		return coincidenceCount > 1;
	}
	//---------------------------------------------------
	public void clean()
	{
		// Walks backward from the last corner down to index 2, removing any corner within
		// c_fEpsilon of the last kept one. The walk starts from corner 0, so a repeat of the first
		// corner at the end goes, and corners 0 and 1 are never removed. Going backward keeps
		// RemoveAt from shifting unvisited indices; (0,0),(1,0),(1,1),(0,0) loses its last corner.
		if(verteces.Count <= 0)
		{
			return;
		}
		
		Vector2 lastKept = verteces[0];
		
		for(int i = verteces.Count - 1; i > 1; i--)
		{
			if((lastKept - verteces[i]).magnitude < Line2D.c_fEpsilon)
			{
				verteces.RemoveAt(i);
				// Removing from both lists keeps UVs paired with their corners.
				uvMap.RemoveAt(i);
			}
			else 
			{
				lastKept = verteces[i];
			}
		}
	}
	
	//---------------------------------------------------
	public bool Flipped
	{
		get
		{
			return m_bFlipped;
		}
	}
	
	//---------------------------------------------------
	public bool isValid()
	{
		return verteces.Count >= 3;
	}

	//---------------------------------------------------
	public int VertexCount
	{
		get
		{
			return verteces.Count;
		}
	}
	//---------------------------------------------------
	public Vector3[] Verteces3D
	{
		get
		{
			Vector3[] v3Ret = new Vector3[verteces.Count];
			
			for(int i = 0; i < v3Ret.Length; i ++)
			{
				// z is 0 for every corner, so the outline lies in the XY plane.
				v3Ret[i] = new Vector3(verteces[i].x, verteces[i].y, 0);
			}
			
			return v3Ret;
		}
	}
	//---------------------------------------------------
	public int[] Triangles
	{
		get
		{
			// Computed afresh on each read; the indices point into the current corner order.
			return triangulate();
		}
	}
	//---------------------------------------------------
	public Vector2[] UVMap
	{
		get
		{
			// Returns a copy, so edits to the array do not reach the polygon.
			return uvMap.ToArray();
		}
	}
	//---------------------------------------------------
	public Vector2 this[int i]
	{
		get
		{
			// The index wraps by modulo, so this[Count] is corner 0, which the edge loops rely on.
			// A negative index keeps its sign under % and fails, as does any index on an empty
			// polygon.
			return verteces[i % verteces.Count];
		}
	}
	//---------------------------------------------------
	public int find(Vector2 v2Point)
	{
		int iRet = -1;
		
		// There is no early exit, so with duplicate corners the last match is returned; -1 means
		// no match.
		for(int i = 0; i < verteces.Count; i++)
		{
			if(verteces[i] == v2Point)
			{
				iRet =  i;
			}
		}
		
		return iRet;
	}
	
	//---------------------------------------------------
	public float AreaSize
	{
		get
		{
			// Sums the triangles from triangulate, so if triangulation stops early the area covers
			// only the triangles found.
			return combineTriangleSizes();
		}
	}
	//---------------------------------------------------
	public void rotate(float angle, Vector2 v2Center)
	{
		for(int i = 0; i < verteces.Count; i++)
		{
			// Only positions move; UVs keep their values.
			verteces[i] = FoldingTools.rotate(verteces[i], angle, v2Center);
		}
	}
	//---------------------------------------------------
	public static List<List<IntPoint>> combinePaths(List<List<IntPoint>> subject, List<IntPoint> clip)
	{
		List<List<IntPoint>> solution = new List<List<IntPoint>>();
		Clipper clipper = new Clipper();
		
		// Unites every subject path with one clip path under Clipper's default fill; the solution
		// may hold several outlines and holes.
		clipper.AddPaths(subject, PolyType.ptSubject, true);
		clipper.AddPath(clip, PolyType.ptClip, true);
		
		clipper.Execute(ClipType.ctUnion, solution);
		
		return solution;
	}
	//---------------------------------------------------
	public static List<List<IntPoint>> combinePaths(List<List<IntPoint>> first, List<List<IntPoint>> second)
	{
		List<List<IntPoint>> solution = new List<List<IntPoint>>();
		Clipper clipper = new Clipper();

		clipper.AddPaths(first, PolyType.ptSubject, true);
		clipper.AddPaths(second, PolyType.ptClip, true);

		// Positive fill for both sets: a region counts as filled where its winding count is above
		// zero.
		clipper.Execute(ClipType.ctUnion, solution, PolyFillType.pftPositive, PolyFillType.pftPositive);
		
		return solution;
	}
	//---------------------------------------------------
	public static IntPoint convert2Int(Vector2 v2Point)
	{
		// Scales by c_iRound: (0.5, 2) becomes IntPoint(500, 2000).
		return new IntPoint(v2Point.x * c_iRound, v2Point.y * c_iRound);
	}
	//---------------------------------------------------
	//OVERRIDING METHODS
	//---------------------------------------------------
	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="Polygon2D"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="Polygon2D"/>.</returns>
	public override string ToString()
	{
		return ToString(string.Empty);
	}

	//---------------------------------------------------
	public string ToString(string format, IFormatProvider formatProvider)
	{
		// A formatter from the provider takes over first. Otherwise the text gives validity,
		// corner count and each corner as '<i>' followed by the corner formatted with format, e.g.
		// 'Valid polygon with 3 verteces:<0>(0.0, 0.0), ...'.
		if (formatProvider != null)
		{
			ICustomFormatter formatter = formatProvider.GetFormat(this.GetType()) as ICustomFormatter;
			if (formatter != null)
			{
				return formatter.Format(format, this, formatProvider);
			}
		}

		string sReturnString = (isValid() ? "Valid" : "Invalid") + " polygon with " + verteces.Count + " verteces:";

		for(int i = 0; i < verteces.Count; i++)
		{
			sReturnString += ((i > 0) ? ", " : string.Empty) + "<" + i + ">" + verteces[i].ToString(format);
		}

		return sReturnString;
	}

	//---------------------------------------------------
	public string ToString(string format)
	{
		return ToString(format, null);
	}

	//---------------------------------------------------
	public string ToString(IFormatProvider formatProvider)
	{
		return ToString(null, formatProvider);
	}

	//---------------------------------------------------
	//IMPLEMENTATION OF PRIVATE METHODS
	//---------------------------------------------------

	//---------------------------------------------------
	private int[] triangulate()
	{
		List<int> iRetIndices = new List<int>();
		
		// Works on a copy, leaving the polygon's corners untouched.
		List<Vector2> v2Points = new List<Vector2>(verteces);
		
		int triangleVertexCount = v2Points.Count;

		if(triangleVertexCount < 3)
			return iRetIndices.ToArray();
		
		// V maps working positions to corner indices; a non-positive area reverses it, so clipping
		// always walks the order whose signed area is positive.
		int[] V = new int[triangleVertexCount];
		
		// winding vertex order determines orientation
		if(0.0f < area(ref v2Points))
		{
			for(int v = 0; v < triangleVertexCount; v++)
			{
				V[v] = v;
			}
		}
		else
		{
			for(int v = 0; v < triangleVertexCount; v++)
			{
				V[v] = (triangleVertexCount - 1) - v; 
			}
		}
		
		int iVertexCount = triangleVertexCount;
		// Each pass without an ear spends one unit. After 2·n fruitless passes the triangles found
		// so far are returned, so a degenerate or self-crossing outline ends with a partial result
		// instead of looping forever.
		int breakSafetyCounter = 2 * iVertexCount;
		
		int u = iVertexCount - 1;

		while(iVertexCount > 2) 
		{
			if (0 >= breakSafetyCounter--) 
			{
				return iRetIndices.ToArray();
			}
			
			// v, u and w are three consecutive working positions, each wrapping to 0 past the end.
			int v = u;
			
			if (iVertexCount <= v) 
				v = 0;       
			
			u = v + 1;
			
			if (iVertexCount <= u) 
				u = 0;   
			
			int w = u + 1;
			
			if (iVertexCount <= w) 
				w = 0;
			
			if (isEar(ref v2Points, v, u, w, iVertexCount, V))
			{
				int a, b, c, s, t;
				
				a = V[v]; 
				b = V[u]; 
				c = V[w];
				
				iRetIndices.Add(a);
				
				iRetIndices.Add(b);
				
				iRetIndices.Add(c);
				
				// Removing the ear's middle corner shifts the later entries of V down one place.
				for (s = u, t = u + 1; t < iVertexCount; s++, t++) 
					V[s] = V[t]; 
				
				iVertexCount--;

				// Resetting the budget after each ear restarts the search over the smaller
				// outline. A full run over n corners yields n - 2 triangles, e.g. 6 indices for a
				// square.
				breakSafetyCounter = iVertexCount * 2;
			}
		}
		
		// Reversing the whole list also reverses each triangle's corner order: [a,b,c, d,e,f]
		// becomes [f,e,d, c,b,a].
		iRetIndices.Reverse();
		
		return iRetIndices.ToArray();
	}
	//---------------------------------------------------
	private float combineTriangleSizes()
	{
		float totalSize = 0;
		
		int[] triangles = this.triangulate();
		
		for(int i = 0; i < triangles.Length/3; i++)
		{
			int dex = i * 3;
			
			// Heron's formula per triangle: sides 3, 4 and 5 give s = 6 and sqrt(6·3·2·1) = 6.
			Vector2 first = verteces[triangles[dex]];
			Vector2 second = verteces[triangles[dex + 1]];
			Vector2 third = verteces[triangles[dex + 2]];
			
			float a = (second - first).magnitude;
			float b = (third - second).magnitude;
			float c = (first - third).magnitude;
			
			float s = (a + b + c)/2;
			
			totalSize += Mathf.Sqrt(s * (s - a) * (s - b) * (s - c));
		}
		
		return totalSize;
	}

	//---------------------------------------------------
	private float area(ref List<Vector2> listPolygonPoints) 
	{
		int iVertexCount = listPolygonPoints.Count;
		float A = 0.0f;
		
		// Shoelace sum over each edge p→q, with p starting at the last corner to close the
		// outline. Half the sum is the signed area, e.g. 1 for (0,0),(1,0),(1,1),(0,1) and -1 in
		// reverse order.
		for(int p = iVertexCount - 1, q = 0; q < iVertexCount; p = q++)
		{
			Vector2 v2P = listPolygonPoints[p];
			Vector2 v2Q = listPolygonPoints[q];

			A += v2P.x * v2Q.y - v2Q.x * v2P.y;
		}
		
		return A * 0.5f;
	}

	//---------------------------------------------------
	private bool isEar(ref List<Vector2> listPolygonPoints, int u, int v, int w, int n, int[] V) 
	{
		int p;
		Vector2 A = listPolygonPoints[V[u]];
		Vector2 B = listPolygonPoints[V[v]];
		Vector2 C = listPolygonPoints[V[w]];
		
		// The cross product of AB and AC must exceed Mathf.Epsilon, so a clockwise or collinear
		// corner is no ear.
		if(Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
			return false;
		
		// Any other remaining corner inside or on the triangle blocks the ear.
		for(p = 0; p < n; p++)
		{
			if( (p == u) || (p == v) || (p == w))
				continue;

			Vector2 P = listPolygonPoints[V[p]];
			
			if(insideTriangle(A, B, C, P))
				return false;
		}
		
		return true;
	}

	//---------------------------------------------------
	private bool insideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
	{
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;
		
		ax = C.x - B.x; ay = C.y - B.y;
		bx = A.x - C.x; by = A.y - C.y;
		cx = B.x - A.x; cy = B.y - A.y;
		apx = P.x - A.x; apy = P.y - A.y;
		bpx = P.x - B.x; bpy = P.y - B.y;
		cpx = P.x - C.x; cpy = P.y - C.y;
		
		aCROSSbp = ax*bpy - ay*bpx;
		cCROSSap = cx*apy - cy*apx;
		bCROSScp = bx*cpy - by*cpx;
		
		// P must lie on the inner side of all three edges of counter-clockwise ABC; zero counts,
		// so a point on an edge is inside.
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
	//---------------------------------------------------
	private static bool isBetween(Vector2 point, Vector2 pA, Vector2 pB, bool inclA = false, bool inclB = false)
	{
		// A point equal to an end returns that end's include flag. Otherwise both dot products are
		// non-positive only when the point's projection falls between the ends. Distance from the
		// segment is not checked: A(0,0), B(4,0) and point (2,5) give true, so callers pass points
		// already on the line.
		if(inclA && point == pA)
			return true;
		else if(!inclA && point == pA)
			return false;
		else if(inclB && point == pB)
			return true;
		else if(!inclB && point == pB)
			return false;

		Vector2 v2InBetween_A = pA - pB;
		Vector2 v2Between_A = point - pA;

		Vector2 v2InBetween_B = pB - pA;
		Vector2 v2Between_B = point - pB;

		return (Vector2.Dot(v2InBetween_A, v2Between_A) <= 0 && Vector2.Dot(v2InBetween_B, v2Between_B) <= 0);
	}
	//---------------------------------------------------
	private static bool PointInTriangle(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p)
	{
		// s and t are scaled barycentric weights of p; differing signs, unless one is zero, put p
		// outside at once.
		float s = p0.y * p2.x - p0.x * p2.y + (p2.y - p0.y) * p.x + (p0.x - p2.x) * p.y;
		float t = p0.x * p1.y - p0.y * p1.x + (p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y;
		
		if ((s < 0) != (t < 0) && s != 0 && t != 0)
			return false;
		
		// A is twice the signed area; flipping all three signs for a clockwise triangle lets one
		// test serve both windings.
		float A = -p1.y * p2.x + p0.y * (p2.x - p1.x) + p0.x * (p1.y - p2.y) + p1.x * p2.y;
		
		if (A < 0.0)
		{
			s = -s;
			t = -t;
			A = -A;
		}
		
		// Points on the triangle's edges count as inside, so a point on a diagonal shared by two
		// triangles, such as a square's centre, is inside.
		return s >= 0 && t >= 0 && (s + t) <= A;
	}
	//---------------------------------------------------
	private static float getAngleBetweenVectors(Vector2 v2A, Vector2 v2B)
	{
		// Returns degrees from Vector2.Angle, signed by the side of v2A on which v2B lies: v2A
		// (1,0) with v2B (0,1) gives -90, and with v2B (0,-1) gives 90.
		if(v2A.normalized == v2B.normalized)
		{
			return 0;
		}
		
		Vector2 v2Sideways = new Vector2(v2A.y, -v2A.x);

		float angle = Vector2.Angle(v2A, v2B);

		if(Vector2.Dot(v2Sideways.normalized, v2B.normalized) < 0)
		{
			angle = -angle;
		}

		return angle;
	}
	//---------------------------------------------------
	private static bool combinePolygons(Polygon2D polyA, Polygon2D polyB, int startIndex, out Polygon2D combinedPolygon)
	{
		List<IntPoint> subjectPath = new List<IntPoint>();
		
		for(int i = 0; i < polyA.VertexCount; i++)
		{
			subjectPath.Add(new IntPoint(Mathf.Round(polyA[i].x * c_iRound), Mathf.Round(polyA[i].y * c_iRound)));
		}

		List<IntPoint> clipPath = new List<IntPoint>();
		
		for(int i = 0; i < polyB.VertexCount; i++)
		{
			clipPath.Add(new IntPoint((polyB[i].x * c_iRound), (polyB[i].y * c_iRound)));
		}

		List<List<IntPoint>> subjectPathsList = new List<List<IntPoint>>();
		subjectPathsList.Add(subjectPath);

		// Only the first path of the union, its outline, is kept; a second outline or a hole makes
		// the merge report false.
		List<List<IntPoint>> union = Polygon2D.combinePaths(subjectPathsList, clipPath);
		
		// Union points cannot be matched back to input UVs, so every UV is zero.
		combinedPolygon = new Polygon2D();

		for(int j = 0; j < union[0].Count; j++)
		{
			combinedPolygon.Add(new Vector2((float)union[0][j].X / c_iRound, (float)union[0][j].Y / c_iRound), Vector2.zero);
		}

		return union.Count == 1;
	}
	//---------------------------------------------------
	//OPERATOR OVERLOADING HANDLING
	//---------------------------------------------------

	//---------------------------------------------------
	public static Polygon2D operator+(Polygon2D polyA, Polygon2D polyB)
	{		
		Polygon2D polyNew;

		bool intersect = polyA.checkIntersectionWith(polyB);

		// BEFORE WE CUT DOWN ON VERTECES WE CHECK IF THEY ARE THE SAME POLYGON, WHICH MIGHT HAPPEN DUE TO CLEANING
		if(!intersect)
		{
			// If every corner of polyA lies in polyB, polyA is contained and the sum is a copy of
			// polyB, keeping polyB's UVs and flag; the same holds the other way round. Any corner
			// found inside also marks the pair as intersecting.
			int count = 0;
			for(int i = 0; i < polyA.verteces.Count; i++)
			{
				if(polyB.isPointInside(polyA.verteces[i]))
				{
					count++;
					intersect = true;
				}
			}

			if(count == polyA.VertexCount)
			{
				return new Polygon2D(polyB);
			}

			int count2 = 0;
			for(int i = 0; i < polyB.verteces.Count; i++)
			{
				if(polyA.isPointInside(polyB.verteces[i]))
				{
					count2++;
					intersect = true;
				}
			}

			if(count2 == polyB.VertexCount)
			{
				return new Polygon2D(polyA);
			}
		}

		// Finds the leftmost corner over both polygons; if polyB holds it, polyB becomes the
		// union's subject. Ties keep polyA, since only a strictly smaller x switches.
		bool switched = false;

		int startIndex = 0;
		float minX = float.MaxValue;

		for(int i = 0; i < polyA.verteces.Count; i++)
		{
			float vertexX = polyA.verteces[i].x;
			
			if(vertexX < minX)
			{
				minX = vertexX;
				startIndex = i;
			}
		}

		for(int i = 0; i < polyB.verteces.Count; i++)
		{
			float vertexX = polyB.verteces[i].x;
			
			if(vertexX < minX)
			{
				minX = vertexX;
				startIndex = i;
				switched = true;
			}
		}

		bool isSingleOutline;
		if(switched)
			isSingleOutline = combinePolygons(polyB, polyA, startIndex, out polyNew);
		else
			isSingleOutline = combinePolygons(polyA, polyB, startIndex, out polyNew);

		// The merge reports false when the union is more than one outline, so polygons that neither
		// cross nor contain one another throw.
		if(isSingleOutline || intersect)
		{
			// When the union splits but the pair was marked intersecting, only the first outline
			// is returned.
			return polyNew;
		}
		else
		{
			throw new PolyException("POLYGONS DO NOT OVERLAP");
		}
	}
	//---------------------------------------------------
	public static explicit operator List<IntPoint>(Polygon2D poly)
	{
		// Each corner is scaled by c_iRound; UVs and the flipped flag are dropped.
		List<IntPoint> result = new List<IntPoint>();
		
		for(int i = 0; i < poly.VertexCount; i++)
			result.Add(Polygon2D.convert2Int(poly[i]));
		
		return result;
	}
}
