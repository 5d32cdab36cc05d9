/*
 * Models a folded piece of paper as a stack of polygon sheets and renders the stack as one Unity
 * mesh. Folding cuts every sheet along an axis, mirrors and flips the pieces on one side, and puts
 * them at the front of the list, ahead of the pieces that stayed. List order sets each sheet's
 * depth in the mesh. The combined outline is built with Clipper paths and cached, along with the
 * polygon made from it, and fold and rotate drop both caches. UV scaling uses the bounding box of
 * the first polygon's UV map, which is set only when the paper is built, so texture placement
 * stays fixed across folds.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ClipperLib;
/// <summary>
/// represents a piece of paper in a 2d folding game.
/// </summary>
public class PaperSheet2D {
    /// <summary>
    /// One layer of the paper: its polygon plus a layer number, which folding always sets to 0.
    /// </summary>
    struct sheet{
        public Polygon2D poly;
        public uint layer;
        public sheet(Polygon2D poly, uint layer){
            this.poly = poly;
            this.layer = layer;
        }
	}
	List<sheet> m_lSheets;
	Mesh m_meshPaper;
	
	/// <summary>
	/// Bounding box of the first polygon's UV map, used as the reference for scaling every sheet's
	/// UVs.
	/// </summary>
	Vector2 m_v2MinVex,m_v2MaxVex;
	List<List<IntPoint>> m_lCombinedPath;
	Polygon2D m_polyCombined;

	Vector2 m_v2SizeOnPaper, m_v2PaperOffset, m_v2FlipsideOffset;
    /// <summary>
    /// paper settings
    /// </summary>
    public Vector2 PaperSize{set{m_v2SizeOnPaper = value;}}
    public Vector2 PaperOffset{set{m_v2PaperOffset = value;}}
    public Vector2 FlipsideOffset{set{m_v2FlipsideOffset = value;}}
	
    /// <summary>
    /// The paper offset is not set here and stays at zero until PaperOffset is assigned.
    /// </summary>
    private PaperSheet2D(){
        m_lSheets = new List<sheet>();
        m_meshPaper = null;
        m_v2SizeOnPaper = new Vector2(1, 1);
        m_v2FlipsideOffset = new Vector2(0, 0);
    }
    public PaperSheet2D(Vector2[] v2Verteces):this(new Polygon2D(v2Verteces)){}
    public PaperSheet2D(Polygon2D poly):this(){
        m_lSheets.Add(new sheet(poly, 0));
        setMinMax(poly.UVMap);
        m_polyCombined = new Polygon2D(poly);
    }
    /// <summary>
    /// Deep-copies each sheet's polygon so the two papers can fold independently. The combined
    /// caches stay null and are rebuilt on first use.
    /// </summary>
    public PaperSheet2D(PaperSheet2D paperSheet):this(){
        for( int i = 0; i < paperSheet.m_lSheets.Count; i++){
            sheet s = paperSheet.m_lSheets[i];
            Polygon2D p = new Polygon2D(s.poly);
            m_lSheets.Add(new sheet(p, s.layer));
        }
		m_v2MinVex = paperSheet.m_v2MinVex;
		m_v2MaxVex = paperSheet.m_v2MaxVex;
		m_v2SizeOnPaper = paperSheet.m_v2SizeOnPaper;
		m_v2PaperOffset = paperSheet.m_v2PaperOffset;
		m_v2FlipsideOffset = paperSheet.m_v2FlipsideOffset;
	}

	/// <summary>
	/// Area of the union outline, so overlapping folded layers count once.
	/// </summary>
	public float CurrentSize{
		get{
			return CombinedPolygon.AreaSize;
		}
	}

	public Polygon2D[] Polygons{
		get{
			List<Polygon2D> lPolys = new List<Polygon2D>();
			for( int i=0;i<m_lSheets.Count;i++)
				lPolys.Add(m_lSheets[i].poly);
			return lPolys.ToArray();
		}
	}

	public bool doesIntersect(Line2D axis){
		for( int i=0;i<m_lSheets.Count;i++)
			if(m_lSheets[i].poly.findSideOfLine(axis) == Polygon2D.SECTION.slice) return true;
		return false;
	}
	/// <summary>
	/// Finds the point on closest edge plus corner on paper.
	/// </summary>
	/// <returns>The point on closest edge.</returns>
	/// <param name="point">Point.</param>

	public Vector2 findPointOnClosestEdge(Vector2 point){
		// With no sheets the path list is empty, and the input point is returned unchanged.
		if( CombinedPath.Count <= 0) return point;
		// Only the first combined path is used as the outer boundary.
		Polygon2D outer = new Polygon2D(CombinedPath[0], true);	
		return outer.findPointOnClosestEdge(point);
	}
	
	/// <summary>
	/// Folds all sheets of the paper along the axis in the given direction
	/// </summary>
	/// <param name="foldAxis">Fold axis.</param>
	/// <param name="direction">Direction.</param>

	public void fold(Line2D foldAxis, Vector2 direction){

		// Find direction of fold

		Polygon2D.SECTION oppositeDirection;

		// Picks which side folds over. For a vertical axis, a direction with x of -1 (or 0) folds
		// the right pieces onto the left. For other axes, y of 0 or less folds the pieces above.
		if(foldAxis.isVertical()){

			oppositeDirection = direction.x<=0?Polygon2D.SECTION.right:Polygon2D.SECTION.left;

		}else{

			oppositeDirection = direction.y<=0?Polygon2D.SECTION.above:Polygon2D.SECTION.below;

		}

		List<sheet> foldSheets = new List<sheet>(), unfoldedSheets = new List<sheet>();

		// Run through all sheets

		for( int i=0;i<m_lSheets.Count;i++){

			// Get sliced parts of polygon and run through all of these

			Polygon2D[] polygons = m_lSheets[i].poly.cut(foldAxis);		

			for( int j = 0; j < polygons.Length; j++){

				Polygon2D p = polygons[j];

				// Diagnostic log for a cut piece that still reports lying across the axis.
				if(p.findSideOfLineSimple(foldAxis) == Polygon2D.SECTION.slice) Debug.Log("SLICE");

				if(p.findSideOfLineSimple(foldAxis) == oppositeDirection){

					// Fold, mirror and retain

					p = p.mirror(foldAxis);

					// Marks the piece as showing its back, so rebuildMesh adds the flipside UV
					// offset.
					p.flip();

					// Inserting at the front reverses the order, so the last piece folded ends up
					// first in the list.
					foldSheets.Insert(0, new sheet(p, 0));

				}else{

					// unfolded, retain

					unfoldedSheets.Add(new sheet(p, 0));

				}

				

			}

		}
		
		// Rebuild m_lSheets
		
		m_lSheets.Clear();

		// Add polygons in reverse order to the folded pile

		m_lSheets.AddRange(foldSheets.ToArray());

		// Add the papers that were not folded

		m_lSheets.AddRange(unfoldedSheets.ToArray());

		// Reuses the existing Mesh object if there is one, so references to it held elsewhere stay
		// valid.
		m_meshPaper = rebuildMesh(m_meshPaper);
		m_lCombinedPath = null;
		m_polyCombined = null;
    }

	public Mesh PaperMesh{
		get{
			if(m_meshPaper == null) m_meshPaper = rebuildMesh();
			return m_meshPaper;
		}set{
			// Assigning a mesh clears it and fills it with this paper's geometry.
			m_meshPaper = rebuildMesh(value);
		}
	}

	public List<List<IntPoint>> CombinedPath {
		get{
			if(m_lCombinedPath == null){
				List<List<IntPoint>> lPaths = new List<List<IntPoint>>();
				for( int i=0;i<m_lSheets.Count;i++){
					// Merges each sheet's integer path into the running path list, one sheet at a
					// time.
					lPaths = Polygon2D.combinePaths(lPaths, (List<IntPoint>)m_lSheets[i].poly);
				}

				m_lCombinedPath = lPaths;
			}
			return m_lCombinedPath;
		}
	}

	public Polygon2D CombinedPolygon{
		get{
			if(m_polyCombined == null) m_polyCombined = new Polygon2D(CombinedPath, false);
			return m_polyCombined;
		}
	}

    public bool isPointOnSheet(Vector2 v2Point){
        for(int i = 0; i < m_lSheets.Count; i++){
            if(m_lSheets[i].poly.isPointInside(v2Point)) return true;
        }
        return false;
    }

	/// <summary>
	/// Rotate whole paper with all its sheets by angle around center
	/// </summary>
	/// <param name="angle">Angle.</param>
	/// <param name="v2Center">V2 center.</param>
	public void rotate(float angle, Vector2 v2Center){
		for( int i=0;i<m_lSheets.Count;i++){
			m_lSheets[i].poly.rotate(angle, v2Center);
		}
		// As in fold, the mesh is rebuilt in place and the cached outline and area are dropped.
		m_meshPaper = rebuildMesh(m_meshPaper);
		m_lCombinedPath = null;
		m_polyCombined = null;
	}

	/// <summary>
	/// Rebuilds the Mesh using the UV map
	/// </summary>
	/// <param name="mesh">Mesh.</param>
	
	Mesh rebuildMesh(Mesh mesh = null){
		if(mesh == null ){
			mesh = new Mesh();
			mesh.name = "PaperSheet2D - mesh";
		}else{
			mesh.Clear();
		}
		
		List<Vector3> lVertex3D = new List<Vector3>();
		List<Vector2> lUV = new List<Vector2>();
		List<int> lTriangles = new List<int>();

		int iCount = 0;
        for( int i = 0; i < m_lSheets.Count; i++){
			Vector3[] verts = m_lSheets[i].poly.Verteces3D;	
			for(int j = 0; j < verts.Length; j++){
				lVertex3D.Add(new Vector3(verts[j].x, verts[j].y, i*0.01f));
            }
            Vector2[] uvs = m_lSheets[i].poly.UVMap;
			float width = m_v2MaxVex.x - m_v2MinVex.x;
			float height = m_v2MaxVex.y - m_v2MinVex.y;
			// Example: a min of (0,0), a max of (2,4) and a size of (1,1) give rates of (0.5,
			// 0.25), so the UV (2,4) maps to (1,1) before the offsets are added.
			float xrate = m_v2SizeOnPaper.x / width;
			float yrate = m_v2SizeOnPaper.y / height;
			for(int j = 0; j < uvs.Length; j++){
				Vector2 uv = new Vector2(	(uvs[j].x - m_v2MinVex.x)*xrate + m_v2PaperOffset.x + (m_lSheets[i].poly.Flipped?m_v2FlipsideOffset.x:0),
											(uvs[j].y - m_v2MinVex.y)*yrate + m_v2PaperOffset.y + (m_lSheets[i].poly.Flipped?m_v2FlipsideOffset.y:0));
				lUV.Add(uv);
			}
			int[] tris = m_lSheets[i].poly.Triangles;
			for( int j = 0; j < tris.Length; j++){
				lTriangles.Add(tris[j]+iCount);
			}
			iCount += verts.Length;
		}
		mesh.vertices = lVertex3D.ToArray();
		mesh.triangles = lTriangles.ToArray();
        mesh.uv = lUV.ToArray();
        // Both steps run after vertices, triangles and UVs are set, because they read that data.
        mesh.Optimize();
        mesh.RecalculateNormals();
		return mesh;
	}

	/// <summary>
	/// An empty array leaves the max at Single.MinValue and the min at Single.MaxValue.
	/// </summary>
	void setMinMax(Vector2[] v2Verteces){
		float fMaxX = Single.MinValue, fMinX = Single.MaxValue, fMaxY = Single.MinValue, fMinY = Single.MaxValue;
		for( int i = 0; i < v2Verteces.Length; i++){
			if(v2Verteces[i].x > fMaxX) fMaxX = v2Verteces[i].x;
			if(v2Verteces[i].y > fMaxY) fMaxY = v2Verteces[i].y;
			if(v2Verteces[i].x < fMinX) fMinX = v2Verteces[i].x;
			if(v2Verteces[i].y < fMinY) fMinY = v2Verteces[i].y;
		}
		m_v2MaxVex = new Vector2(fMaxX, fMaxY);
		m_v2MinVex = new Vector2(fMinX, fMinY);
	}
    public override string ToString(){
        return ToString(string.Empty);
	}

	public string ToString(string format, IFormatProvider formatProvider) {
		if (formatProvider != null) { 
												// A custom formatter from the provider takes over
												// all output. Otherwise the format string is
												// ignored.
												ICustomFormatter formatter = formatProvider.GetFormat(GetType()) as ICustomFormatter; 
												if (formatter != null) return formatter.Format(format, this, formatProvider); 
											}
		// Header line, then each sheet's polygon on its own line.
		string output = "Papersheet consisting of " + m_lSheets.Count+" polygons:"; for(int i = 0; i < m_lSheets.Count; i++) output+="\n"+m_lSheets[i].poly;
											return output;
	}

	public string ToString(string format) {
											return ToString(format, null);
	}

	public string ToString(IFormatProvider formatProvider) {
											return ToString(null, formatProvider);
	}
}
