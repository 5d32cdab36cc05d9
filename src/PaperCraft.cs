/*
 * Lets the user fold a flat 2D paper sheet on screen and undo folds. Each frame Update reads
 * either the first touch (on iPhone and Android) or both mouse buttons, ignores the left 14% of
 * the screen where OnGUI draws its buttons, and converts the pointer to world space. A left drag
 * starts at the sheet edge point nearest the press; it folds a copy toward the pointer as a
 * preview, and that copy replaces m_paper on release. A right drag draws a line, and on release
 * m_paper is folded across it. Before each committed fold the sheet is copied onto m_sLastSteps,
 * which Undo pops; createStandardPolygon, run from Start, must set m_paper before Update uses it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using System.IO;

public class PaperCraft : MonoBehaviour
{
	public Material paperTexture;
	public Material foldLineTexture;
	public Material lineArrowTexture;
	
	private PaperSheet2D m_paper;
	/// <summary>
	/// Holds the latest successful preview of a left-drag fold, or null when there is none; it is
	/// committed and cleared on left release.
	/// </summary>
	private PaperSheet2D m_foldedPaper;
	
	/// <summary>
	/// Snapshots taken before each committed fold; m_iFoldCount tracks its count, since every push
	/// comes with an increment, every pop with a decrement, and both are reset together.
	/// </summary>
	private Stack<PaperSheet2D> m_sLastSteps;
	private int m_iFoldCount;
	
	/// <summary>
	/// On touch platforms, true makes a touch act as the left button (drag fold) and false as the
	/// right button (line fold); the "Switch input" button toggles it.
	/// </summary>
	private bool m_bInputMethod;
	
	private Vector2 m_v2LastMousePosition;
	
	private bool m_bMouseDownLeft;
	private bool m_bMouseDownRight;
	/// <summary>
	/// World point on the sheet edge closest to the left press; drag folds measure from here.
	/// </summary>
	private Vector2 m_v2FoldPoint;
	
	private MeshFilter m_meshFilter;
	private MeshRenderer m_meshRenderer;
	private LineRenderer m_lineRenderer;
	
	/// <summary>
	/// Set when a preview fold fails while m_bDebugBreak is on; Update then returns at once until T
	/// is pressed.
	/// </summary>
	private bool m_bPause;
	private Texture2D m_texBackground;
	
	#region DEBUG
	private List<VectorLine> m_lVectorlines;
	private bool m_bDebugBreak = true;
	#endregion
	
	/// <summary>
	/// Works like createStandardPolygon but with caller-given vertices: it hands the filter's
	/// current mesh to the new sheet, assigns PaperMesh back to the filter, and empties the undo
	/// history.
	/// </summary>
	public void resetPolygon(Vector2[] v2Verteces)
	{
		m_paper = new PaperSheet2D(v2Verteces);
		
		m_paper.PaperMesh = m_meshFilter.mesh;
		m_meshFilter.mesh = m_paper.PaperMesh;
		
		m_iFoldCount = 0;
		m_sLastSteps = new Stack<PaperSheet2D>();
	}
	
	void Start()
	{
		m_paper = null;
		
		m_v2LastMousePosition = Input.mousePosition;
		
		m_bMouseDownLeft = false;
		m_bMouseDownRight = false;
		
		m_bInputMethod = true;
		
		// Components are added here at runtime; this must happen before createStandardPolygon,
		// which reads m_meshFilter.mesh.
		m_meshFilter = gameObject.AddComponent<MeshFilter>();
		m_meshRenderer = gameObject.AddComponent<MeshRenderer>();
		m_meshRenderer.hideFlags = HideFlags.HideInInspector;
		m_lineRenderer = gameObject.AddComponent<LineRenderer>();
		m_lineRenderer.hideFlags = HideFlags.HideInInspector;
		
		createStandardPolygon();
		
		m_meshRenderer.material = paperTexture;
		m_lineRenderer.material = foldLineTexture;
		m_lineRenderer.SetWidth(.05f,.05f);
	}
	
	void Update()
	{
		if(m_bPause && m_bDebugBreak) return;
		
		Vector2 v2MousePosition;
		
		bool bMouseDownLeft = false;
		bool bMouseDownRight = false;
		// Up flags start true, so on touch platforms the button not mapped to the touch reads as
		// released; with no touch the position stays at zero and the panel check below returns.
		bool bMouseUpLeft = true;
		bool bMouseUpRight = true;
		
		if(Application.platform == RuntimePlatform.IPhonePlayer
			||
			Application.platform == RuntimePlatform.Android)
		{
			v2MousePosition = new Vector2();
			if(Input.touches.Length > 0)
			{
				// Touches that start or sit over the button panel are not used for folding.
				if(Input.touches[0].position.x > Screen.width * 0.14f)
				{
					v2MousePosition = Input.touches[0].position;
					
					if(m_bInputMethod)
					{
						bMouseDownLeft = Input.touches[0].phase == TouchPhase.Began;
						bMouseUpLeft = Input.touches[0].phase == TouchPhase.Ended;
					}
					else
					{
						bMouseDownRight = Input.touches[0].phase == TouchPhase.Began;
						bMouseUpRight = Input.touches[0].phase == TouchPhase.Ended;
					}
				}
			}
		}
		else
		{
			v2MousePosition = Input.mousePosition;
			
			bMouseDownLeft = Input.GetMouseButtonDown(0);
			bMouseDownRight = Input.GetMouseButtonDown(1);
			bMouseUpLeft = Input.GetMouseButtonUp(0);
			bMouseUpRight = Input.GetMouseButtonUp(1);
		}
		
		// On a 1000 px wide screen, any x up to 140 returns before state changes, so releasing
		// over the panel does not end a drag.
		if(v2MousePosition.x <= Screen.width * 0.14f) return;
		
		v2MousePosition = Camera.main.ScreenToWorldPoint( v2MousePosition );

		// Only one button can be held at a time; a press while the other is down is ignored.
		if(bMouseDownLeft && !m_bMouseDownLeft && !m_bMouseDownRight)
		{
			m_bMouseDownLeft = true;
			m_v2LastMousePosition = v2MousePosition;
			
			m_v2FoldPoint = m_paper.findPointOnClosestEdge(v2MousePosition);
		}
		if(bMouseDownRight && !m_bMouseDownLeft && !m_bMouseDownRight)
		{
			m_bMouseDownRight = true;
			m_v2LastMousePosition = v2MousePosition;
		}
		
		if(bMouseUpLeft && m_bMouseDownLeft)
		{
			m_bMouseDownLeft = false;
			m_lineRenderer.SetVertexCount(0);
			
			// A release without a successful preview leaves the sheet and the fold count
			// unchanged.
			if(m_foldedPaper != null)
			{
				// The pre-fold sheet is copied before m_paper is swapped for the preview, so Undo
				// returns to it.
				m_sLastSteps.Push( new PaperSheet2D(m_paper) );
				m_iFoldCount++;
				
				m_paper = m_foldedPaper;
				m_foldedPaper = null;
			}
		}
		if(bMouseUpRight && m_bMouseDownRight)
		{
			m_bMouseDownRight = false;
			m_lineRenderer.SetVertexCount(0);
			
			Line2D l2Cut = new Line2D(m_v2LastMousePosition,v2MousePosition);
			Vector2 v2Push = v2MousePosition - m_v2LastMousePosition;
			// Turns the drag a quarter clockwise, so for a drag of (2,1) the push is (1,-2): the side
			// left of the drawn line folds over to its right.
			v2Push = new Vector2(v2Push.y,-v2Push.x);
			
			if(m_paper.doesIntersect(l2Cut))
			{
				// Unlike the drag fold, this fold works on m_paper directly, so after a PolyException
				// the snapshot just taken brings the sheet back, as Undo would.
				m_sLastSteps.Push( new PaperSheet2D(m_paper) );
				m_iFoldCount++;
				
				try
				{
					m_paper.fold(l2Cut,v2Push);
				}
				catch(Polygon2D.PolyException eExp)
				{
					Debug.Log(eExp.Message);
					m_paper = m_sLastSteps.Pop();
					m_paper.PaperMesh = m_meshFilter.mesh;
					m_iFoldCount--;
				}
			}
		}
		
		// The preview is rebuilt only on frames where the pointer has moved.
		if(m_bMouseDownLeft && m_v2LastMousePosition != v2MousePosition)
		{
			m_v2LastMousePosition = v2MousePosition;
			
			Vector2 v2Fold = v2MousePosition - m_v2FoldPoint;
			// With fold point (3,0) and pointer (1,0), v2Fold is (-2,0) and the midpoint is (2,0).
			Vector2 v2MidPoint = m_v2FoldPoint + v2Fold*0.5f;
			
			Line2D l2Cut = new Line2D(v2MousePosition, v2MidPoint);
			
			#region Line Designation
			Line2D l2FoldAxis = l2Cut | v2MidPoint;
			
			Vector2 v2LastPos = l2FoldAxis.PointA;
			Vector2 v2MainPos = l2FoldAxis.PointB;
			
			Vector2 v2Direction = (v2LastPos - v2MainPos).normalized;
			
			// Both ends are pushed 1000 world units outward so the drawn fold line reaches past
			// the visible area.
			v2MainPos -= v2Direction * 1000;
			v2LastPos += v2Direction * 1000;
			
			m_lineRenderer.SetVertexCount(2);
			m_lineRenderer.SetPosition(0, v2MainPos);
			m_lineRenderer.SetPosition(1, v2LastPos);
			#endregion
			
			if(m_paper.doesIntersect(l2FoldAxis))
			{
				// Previews fold a copy so a failed or abandoned drag leaves m_paper untouched; the
				// copy is kept only once folded, and replaces m_paper on release.
				PaperSheet2D foldedPaper = new PaperSheet2D(m_paper);
				
				try
				{
					foldedPaper.fold(l2FoldAxis, v2Fold);
					foldedPaper.PaperMesh = m_meshFilter.mesh;
					m_foldedPaper = foldedPaper;
				}
				catch(Polygon2D.PolyException eExp)
				{
					Debug.Log(eExp.Message);
					// When a fold fails in debug mode, the message and a screenshot are written
					// under logs with a shared timestamp, and the game pauses until T is pressed.
					if(m_bDebugBreak)
					{
						System.DateTime dateNow = System.DateTime.Now;
						string sTimeStamp = dateNow.ToString("dd.MM.yy_H-mm-ss");
						// The logs folder is relative to the working directory and is created
						// here if missing; the file name uses the second as its smallest unit, so
						// two failures in one second write to the same file.
						string sTmpPathFileLog = Path.Combine("logs", "log_PaCr_" + sTimeStamp + ".txt");
						Directory.CreateDirectory("logs");
						StreamWriter textWriter = File.CreateText(sTmpPathFileLog);
						
						// Splitting on "\n" sends each message line through WriteLine separately.
						string[] sTmpSplitMessage = eExp.Message.Split( new string[] {"\n"}, System.StringSplitOptions.None );
						
						for(int iCtr=0; iCtr < sTmpSplitMessage.Length; iCtr++)
							textWriter.WriteLine( sTmpSplitMessage[iCtr] );
						
						textWriter.Close();
						
						Application.CaptureScreenshot(Path.Combine("logs", "log_PaCr_" + sTimeStamp + "_screen.png"));
						
						m_bPause = true;
					}
				}
			}
		}
		// While the right button is held, the cut line is redrawn every frame through the press
		// point and the pointer; if they coincide, normalized gives zero and both ends sit on the
		// press point.
		if(m_bMouseDownRight)
		{
			#region Line Designation
			Vector2 v2LastPos = v2MousePosition;
			Vector2 v2MainPos = m_v2LastMousePosition;
			
			Vector2 v2Direction = (v2LastPos - v2MainPos).normalized;
			
			v2MainPos -= v2Direction * 1000;
			v2LastPos += v2Direction * 1000;
			
			m_lineRenderer.SetVertexCount(2);
			m_lineRenderer.SetPosition(0, v2MainPos);
			m_lineRenderer.SetPosition(1, v2LastPos);
			#endregion
		}	
		
		if(Input.GetKeyDown(KeyCode.Q))
			Debug.Log("Is on the paper: " + m_paper.isPointOnSheet(v2MousePosition) );
		
		if(Input.GetKeyDown(KeyCode.W))
		{
			Debug.Log("your powers combined, I am captain planet!");
			showCombinedPolygon();
		}
		
		if(Input.GetKeyDown(KeyCode.E))
		{
			showNormalPolygon();
		}
		
		if(Input.GetKeyDown(KeyCode.R))
			Debug.Log("Current size is: " + m_paper.CurrentSize);
	}
	
	void OnGUI()
	{
		// A 1x1 texture, built on the first OnGUI call, tints the panel strip whose width matches
		// the 14% input cutoff.
		if(m_texBackground == null)
		{
			m_texBackground = new Texture2D(1,1);
			m_texBackground.SetPixel(0, 0, new Color(0,0,0,.5f));
			m_texBackground.Apply();
		}
		Rect bgRect = new Rect(0,0,Screen.width*.14f,Screen.height);
		GUI.DrawTexture(bgRect, m_texBackground, ScaleMode.StretchToFill);
		
		if( GUI.Button(new Rect(Screen.width*.01f,Screen.height*.1f,Screen.width*.12f,Screen.height*.1f),"Switch input") )
		{
			m_bInputMethod = !m_bInputMethod;
		}
		
		if( GUI.Button(new Rect(Screen.width*.01f,Screen.height*.21f,Screen.width*.12f,Screen.height*.1f),"Reset") )
		{
			createStandardPolygon();
		}
		
		// Undo is disabled while the stack is empty, so the button never pops an empty stack.
		GUI.enabled = m_sLastSteps.Count > 0;
		if( GUI.Button(new Rect(Screen.width*.01f,Screen.height*.32f,Screen.width*.12f,Screen.height*.1f),"Undo (" + m_iFoldCount + ")") )
		{
			m_paper = m_sLastSteps.Pop();
			m_paper.PaperMesh = m_meshFilter.mesh;
			m_iFoldCount--;
		}
		GUI.enabled = true;
		
		// T is read here rather than in Update, because Update returns early while paused.
		if(Input.GetKeyDown(KeyCode.T))
		{
			Debug.Log("Unpause");
			m_bPause = false;
		}
	}
	
	private void createStandardPolygon()
	{
		Vector2[] v2Verteces = new Vector2[4];
		v2Verteces[0] = new Vector2(-3,-3);
		v2Verteces[1] = new Vector2(3,-3);
		v2Verteces[2] = new Vector2(3,3);
		v2Verteces[3] = new Vector2(-3,3);
		
		m_paper = new PaperSheet2D(v2Verteces);
		
		m_paper.PaperMesh = m_meshFilter.mesh;
		m_meshFilter.mesh = m_paper.PaperMesh;
		
		m_iFoldCount = 0;
		m_sLastSteps = new Stack<PaperSheet2D>();
	}
	
	/// <summary>
	/// Destroys the VectorLines from the previous call, then draws one outline per polygon of the
	/// current sheet and keeps them for the next call.
	/// </summary>
	private void highlightPolys()
	{
		Polygon2D[] p2Polys = m_paper.Polygons;
		
		if(m_lVectorlines == null)
			m_lVectorlines = new List<VectorLine>();
		
		VectorLine.Destroy(m_lVectorlines.ToArray());
		m_lVectorlines.Clear();
		
		for(int iCtr=0; iCtr<p2Polys.Length; iCtr++)
		{
			Vector3[] v3Verteces = p2Polys[iCtr].Verteces3D;
			
			VectorLine vl = new VectorLine("line",v3Verteces,lineArrowTexture,20f);
			
			vl.Draw();
			
			m_lVectorlines.Add(vl);
		}
	}
	
	private void showNormalPolygon()
	{
		m_meshFilter.mesh = m_paper.PaperMesh;
	}
	
	/// <summary>
	/// Builds a separate mesh from the sheet's combined polygon (vertices, triangles, UVs) and logs
	/// its vertices; showNormalPolygon, bound to E, puts the sheet's own mesh back.
	/// </summary>
	private void showCombinedPolygon()
	{
		Mesh meshShow = new Mesh();
		Polygon2D poly = m_paper.CombinedPolygon;
		
		Vector3[] v3Verteces = poly.Verteces3D;
		string debug = string.Empty;
		for(int iCtr=0; iCtr<v3Verteces.Length; iCtr++)
			debug += "Vert: " + v3Verteces[iCtr] + " - ";
		
		Debug.Log(debug);
		
		meshShow.vertices = v3Verteces;
		meshShow.triangles = poly.Triangles;
		meshShow.uv = poly.UVMap;
		meshShow.Optimize();
		meshShow.RecalculateNormals();
		
		m_meshFilter.mesh = meshShow;
	}
}
