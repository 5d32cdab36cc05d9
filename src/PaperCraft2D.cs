/*
 * Manages a foldable paper sheet, the target outline it is folded towards, and the fold history.
 * The constructor builds a GameObject with a mesh filter and renderer, the `Target` setter turns
 * outlines into Clipper integer paths drawn as Vectrosity lines, and the `Paper` setter creates
 * the working sheet on the shared mesh. Folding takes two calls: `fold` builds a candidate sheet
 * in `m_paperTemporary` and marks a fold as pending, then `finalizeFold` commits it and pushes the
 * previous sheet onto the undo stack. `Percent` is recomputed from polygon areas after each fold
 * preview, undo, redo and reset. While a fold is pending, the setters throw and undo, redo and
 * rotate do nothing.
 */
using System.Collections.Generic;
using System.IO;
using ClipperLib;
using UnityEngine;
using Vectrosity;

/// <summary>
/// Holds the foldable paper sheet, the target shape and the fold history.
/// </summary>
public class PaperCraft2D
{
    /// <summary>
    /// Root object that carries the mesh components; `cleanup` destroys it.
    /// </summary>
    private GameObject m_goBase;
    private MeshFilter m_meshFilter;
    private MeshRenderer m_meshRenderer;
    /// <summary>
    /// Committed sheet; `m_paperTemporary` holds the candidate from `fold` until `finalizeFold`
    /// makes it the committed sheet.
    /// </summary>
    private PaperSheet2D m_paper;
    private PaperSheet2D m_paperTemporary;
    /// <summary>
    /// One Clipper integer path per target outline; stays null until `Target` is assigned.
    /// </summary>
    private List<List<IntPoint>> m_targetShape;
    /// <summary>
    /// Integer copy of the starting outline, rotated in place by `rotate` and written out by
    /// `writeToFile`.
    /// </summary>
    private List<IntPoint> m_originShape;
    /// <summary>
    /// Holds the sheet as it was before each committed fold; `undo` moves sheets to the redo stack,
    /// and any fold attempt that passes the early checks clears the redo stack.
    /// </summary>
    private Stack<PaperSheet2D> m_sStepsUndo;
    private Stack<PaperSheet2D> m_sStepsRedo;
    /// <summary>
    /// Set by `fold` and cleared by `finalizeFold` or `reset`; while true, the setters throw and
    /// undo, redo and rotate refuse to act.
    /// </summary>
    private bool m_bFoldingInProgess;
    private bool m_bFoldError;
    private bool m_bBounds;
    private Rect m_rectBounds;
    private float m_fPercent;
    /// <summary>
    /// Counts committed folds, undos and redos separately; `FoldCount` combines them.
    /// </summary>
    private int m_iFoldCount;
    private int m_iUndoCount;
    private int m_iRedoCount;
    private Line2D m_foldLine;
    /// <summary>
    /// Previous out-of-bounds state, so the locked sound plays only when the state changes to out
    /// of bounds.
    /// </summary>
    private bool m_bOOB;
    private List<VectorLine> m_lShapeLines;
    private Material m_matLine;
    private Color m_color;
    private float m_fRotation;
    private string m_strInput;
    /// <summary>
    /// While either text area is shown, `fold` ignores drags.
    /// </summary>
    private bool m_bInput;
    private Vector2 m_v2RotationCenter;
    private GameObject m_goMini;
    private bool m_bComment;
    private bool m_bUpperBorder;
    private bool m_bBottomBorder;
    private bool m_bLeftBorder;
    private bool m_bRightBorder;
    private VectorLine m_lineUpperBorder;
    private VectorLine m_lineBottomBorder;
    private VectorLine m_lineLeftBorder;
    private VectorLine m_lineRightBorder;
    /// <summary>
    /// Used by `writeToFile` to map sheet coordinates back: each coordinate is divided by the
    /// scale, then the translation is added.
    /// </summary>
    private Vector2 m_v2Scale = new Vector2(1f, 1f);
    private Vector2 m_v2Translation = new Vector2(1f, 1f);
    private string m_strComment = "[Enter Comments Here]";

    /// <summary>
    /// Runs first for both public constructors, so the mesh filter exists before the `Paper` setter
    /// attaches the sheet to it.
    /// </summary>
    private PaperCraft2D()
    {
        m_goBase = new GameObject();
        m_goBase.name = "PaperCraft2D";
        m_meshFilter = m_goBase.AddComponent<MeshFilter>();
        m_meshRenderer = m_goBase.AddComponent<MeshRenderer>();
        m_sStepsUndo = new Stack<PaperSheet2D>();
        m_sStepsRedo = new Stack<PaperSheet2D>();
        m_bFoldingInProgess = false;
        m_bFoldError = false;
        m_bBounds = false;
        m_rectBounds = default(Rect);
        m_fPercent = 0f;
        m_iFoldCount = 0;
        m_iUndoCount = 0;
        m_iRedoCount = 0;
        showTargetShape(m_targetShape);
    }

    public PaperCraft2D(Vector2[][] target, Polygon2D startShape) : this()
    {
        Target = target;
        Paper = startShape;
    }

    /// <summary>
    /// Wraps the raw vertex array in a `Polygon2D` and delegates to the other constructor.
    /// </summary>
    public PaperCraft2D(Vector2[][] targetShape, Vector2[] lv2StartShape) : this(targetShape, new Polygon2D(lv2StartShape))
    {
    }

    public Vector2[][] Target
    {
        set
        {
            if (m_bFoldingInProgess)
            {
                throw new Polygon2D.PolyException("Folding in progress has not been finalized!");
            }
            // Each outline goes through a `Polygon2D` and is cast to a Clipper path, so the target
            // uses the same integer space as the sheet.
            List<List<IntPoint>> paths = new List<List<IntPoint>>();
            for (int i = 0; i < value.Length; i++)
            {
                Polygon2D polygon = new Polygon2D();
                for (int j = 0; j < value[i].Length; j++)
                {
                    polygon.Add(value[i][j], false);
                }
                paths.Add((List<IntPoint>)polygon);
            }
            m_targetShape = paths;
            // Old lines are destroyed before the new ones are drawn, so repeated assignments do
            // not stack outlines.
            deleteTargetShape();
            showTargetShape(m_targetShape);
        }
    }

    public Polygon2D Paper
    {
        set
        {
            if (m_bFoldingInProgess)
            {
                throw new Polygon2D.PolyException("Folding in progress has not been finalized!");
            }
            if (!value.isValid())
            {
                throw new Polygon2D.PolyException("Paper is not a valid polygon!");
            }
            m_paper = new PaperSheet2D(value);
            // The sheet draws into the filter's mesh; `undo`, `redo` and `reset` reattach
            // whichever sheet becomes current.
            m_paper.PaperMesh = m_meshFilter.mesh;
            m_originShape = (List<IntPoint>)value;
        }
    }

    public Material PaperTexture
    {
        set
        {
            m_meshRenderer.material = value;
        }
    }

    public Material LineTexture
    {
        set
        {
            m_matLine = value;
        }
    }

    public float Percent
    {
        get
        {
            return m_fPercent;
        }
    }

    public int FoldCount
    {
        get
        {
            // Net folds on screen: for example, 5 commits, 2 undos and 1 redo give 4. `FoldsTotal`
            // counts commits only.
            return m_iFoldCount - m_iUndoCount + m_iRedoCount;
        }
    }

    public int FoldsTotal
    {
        get
        {
            return m_iFoldCount;
        }
    }

    public int UndoCount
    {
        get
        {
            return m_iUndoCount;
        }
    }

    public Line2D FoldLine
    {
        get
        {
            return m_foldLine;
        }
    }

    /// <summary>
    /// Stores the given rect, but the border lines are laid out on a rectangle of the editor
    /// resolution centred on the origin, at z -0.9 and width 30. All four lines start hidden, and
    /// `reset` needs them to exist.
    /// </summary>
    public void setBounds(Rect rect)
    {
        m_bBounds = false;
        m_rectBounds = rect;
        float width = CStateManager.fetch().m_v2EditorResolution.x;
        float height = CStateManager.fetch().m_v2EditorResolution.y;
        rect = new Rect(-width / 2f, -height / 2f, width, height);
        Material borderMaterial = Resources.Load<Material>("materials/borderline");
        m_lineUpperBorder = new VectorLine("upper border", new Vector3[] { new Vector3(rect.xMin, rect.yMax, -0.9f), new Vector3(rect.xMax, rect.yMax, -0.9f) }, borderMaterial, 30f);
        m_lineBottomBorder = new VectorLine("bottom border", new Vector3[] { new Vector3(rect.xMin, rect.yMin, -0.9f), new Vector3(rect.xMax, rect.yMin, -0.9f) }, borderMaterial, 30f);
        m_lineLeftBorder = new VectorLine("left border", new Vector3[] { new Vector3(rect.xMin, rect.yMax, -0.9f), new Vector3(rect.xMin, rect.yMin, -0.9f) }, borderMaterial, 30f);
        m_lineRightBorder = new VectorLine("right border", new Vector3[] { new Vector3(rect.xMax, rect.yMax, -0.9f), new Vector3(rect.xMax, rect.yMin, -0.9f) }, borderMaterial, 30f);
        m_lineUpperBorder.Draw3D();
        m_lineUpperBorder.textureScale = 1f;
        m_lineUpperBorder.active = false;
        m_lineBottomBorder.Draw3D();
        m_lineBottomBorder.textureScale = 1f;
        m_lineBottomBorder.active = false;
        m_lineLeftBorder.Draw3D();
        m_lineLeftBorder.textureScale = 1f;
        m_lineLeftBorder.active = false;
        m_lineRightBorder.Draw3D();
        m_lineRightBorder.textureScale = 1f;
        m_lineRightBorder.active = false;
    }

    public bool FoldError
    {
        get
        {
            return m_bFoldError;
        }
    }

    public Vector2 RotationCenter
    {
        set
        {
            m_v2RotationCenter = value;
        }
    }

    public Vector2 Scale
    {
        set
        {
            m_v2Scale = value;
        }
    }

    public Vector2 Translation
    {
        set
        {
            m_v2Translation = value;
        }
    }

    public void animate(float dt)
    {
    }

    /// <summary>
    /// Uses immediate-mode `GUI.TextArea`, so it only works when called during Unity's GUI pass.
    /// For a 1000×800 screen the input box is 400×40 at (200, 80), and the comment box is 700×640
    /// at (100, 80).
    /// </summary>
    public void updateGUI()
    {
        if (m_bInput)
        {
            float inputWidth = Screen.width * 0.4f;
            float inputHeight = Screen.height * 0.05f;
            float inputX = inputWidth / 2f;
            float inputY = inputHeight * 2f;
            Rect inputRect = new Rect(inputX, inputY, inputWidth, inputHeight);
            m_strInput = GUI.TextArea(inputRect, m_strInput);
        }
        if (m_bComment)
        {
            float commentWidth = Screen.width * 0.7f;
            float commentHeight = Screen.height * 0.8f;
            float commentX = Screen.width * 0.1f;
            float commentY = Screen.height * 0.1f;
            Rect commentRect = new Rect(commentX, commentY, commentWidth, commentHeight);
            m_strComment = GUI.TextArea(commentRect, m_strComment);
        }
    }

    /// <summary>
    /// Lines keep the material they were created with, so a new `LineTexture` shows only after this
    /// rebuild.
    /// </summary>
    public void redrawLines()
    {
        deleteTargetShape();
        showTargetShape(m_targetShape);
    }

    /// <summary>
    /// Returns false when there is nothing to undo or a fold is pending. Otherwise the current
    /// sheet moves to the redo stack, the previous sheet is restored onto the mesh and `Percent` is
    /// recomputed; `redo` mirrors this.
    /// </summary>
    public bool undo()
    {
        if (m_sStepsUndo.Count <= 0)
        {
            return false;
        }
        if (m_bFoldingInProgess)
        {
            return false;
        }
        m_iUndoCount++;
        m_sStepsRedo.Push(m_paper);
        m_paper = m_sStepsUndo.Pop();
        m_paper.PaperMesh = m_meshFilter.mesh;
        m_fPercent = calculatePercentage(m_paper);
        return true;
    }

    public bool redo()
    {
        if (m_sStepsRedo.Count <= 0)
        {
            return false;
        }
        if (m_bFoldingInProgess)
        {
            return false;
        }
        m_iRedoCount++;
        m_sStepsUndo.Push(m_paper);
        m_paper = m_sStepsRedo.Pop();
        m_paper.PaperMesh = m_meshFilter.mesh;
        m_fPercent = calculatePercentage(m_paper);
        return true;
    }

    /// <summary>
    /// Snaps a screen-space point to the nearest point on the sheet's edge, so every fold starts on
    /// the paper border.
    /// </summary>
    public Vector2 grab(Vector2 v2From)
    {
        return m_paper.findPointOnClosestEdge(v2From);
    }

    /// <summary>
    /// Rejects drags shorter than 0.1 units or made while a text area is open, without touching the
    /// history. Past that check the redo history is discarded, even if the axis then misses the
    /// sheet.
    /// </summary>
    public bool fold(Vector2 v2From, Vector2 v2Towards)
    {
        m_bFoldError = false;
        if (m_bComment || m_bInput || (v2From - v2Towards).magnitude < 0.1f)
        {
            return false;
        }
        m_sStepsRedo.Clear();
        m_bFoldingInProgess = true;
        m_paperTemporary = new PaperSheet2D(m_paper);
        v2From = grab(v2From);
        // Holding Y snaps both endpoints to whole units; for example, (2.4, 3.6) becomes (2, 4).
        if (Input.GetKey(KeyCode.Y))
        {
            v2From = new Vector2(Mathf.Round(v2From.x), Mathf.Round(v2From.y));
            v2Towards = new Vector2(Mathf.Round(v2Towards.x), Mathf.Round(v2Towards.y));
        }
        // For a drag from (0,0) to (4,2), the direction is (4,2) and the midpoint (2,1); the axis
        // is built from the grabbed point and that midpoint.
        Vector2 direction = v2Towards - v2From;
        Vector2 midPoint = v2From + direction / 2f;
        Line2D foldAxis = new Line2D(v2From, midPoint) | midPoint;
        bool outOfBounds = false;
        bool intersects = m_paper.doesIntersect(foldAxis);
        if (intersects)
        {
            // Folds a copy, so `m_paper` stays unchanged until `finalizeFold`.
            PaperSheet2D folded = new PaperSheet2D(m_paper);
            folded.fold(foldAxis, direction);
            if (!outOfBounds)
            {
                m_paperTemporary = folded;
                m_paperTemporary.PaperMesh = m_meshFilter.mesh;
            }
        }
        else
        {
            return false;
        }
        if (outOfBounds && !m_bOOB)
        {
            CSoundManager.fetch().playSound(CSoundManager.SFX.level_locked);
        }
        m_bOOB = outOfBounds;
        // Stretches the axis 100 times its length in both directions for display; with A=(0,0) and
        // B=(1,0) the line runs from (100,0) to (-99,0).
        Vector2 extension = (foldAxis.PointB - foldAxis.PointA) * 100f;
        m_foldLine = new Line2D(foldAxis.PointA + extension, foldAxis.PointB - extension);
        // `Percent` shows the preview here, not the committed sheet.
        m_fPercent = calculatePercentage(m_paperTemporary);
        m_bFoldError = !(outOfBounds && intersects);
        return !outOfBounds && intersects;
    }

    /// <summary>
    /// Expects a preceding successful `fold`, because it commits whatever `m_paperTemporary` holds
    /// and counts it as a new fold.
    /// </summary>
    public void finalizeFold()
    {
        m_sStepsUndo.Push(m_paper);
        m_iFoldCount++;
        m_paper = m_paperTemporary;
        m_bFoldingInProgess = false;
        m_foldLine = null;
    }

    /// <summary>
    /// Drops a pending preview by reattaching the committed sheet's mesh and hides the borders;
    /// `setBounds` must have run first.
    /// </summary>
    public void reset()
    {
        m_paper.PaperMesh = m_meshFilter.mesh;
        m_fPercent = calculatePercentage(m_paper);
        m_bFoldingInProgess = false;
        m_lineUpperBorder.active = false;
        m_lineBottomBorder.active = false;
        m_lineLeftBorder.active = false;
        m_lineRightBorder.active = false;
    }

    public void cleanup()
    {
        if (m_goBase != null)
        {
            Object.Destroy(m_goBase);
        }
        deleteTargetShape();
        if (m_goMini != null)
        {
            Object.Destroy(m_goMini);
        }
        VectorLine.Destroy(ref m_lineBottomBorder);
        VectorLine.Destroy(ref m_lineLeftBorder);
        VectorLine.Destroy(ref m_lineRightBorder);
        VectorLine.Destroy(ref m_lineUpperBorder);
    }

    /// <summary>
    /// Sums `Clipper.Area` over the target, the sheet and the result of `combinePaths`, then
    /// multiplies target/combined by paper/combined. With target 100, paper 80 and combined 120,
    /// the result is 0.833 × 0.667 ≈ 0.56. It reaches 1 only when both areas equal the combined
    /// area.
    /// </summary>
    private float calculatePercentage(PaperSheet2D sheet)
    {
        double targetArea = 0d;
        for (int i = 0; i < m_targetShape.Count; i++)
        {
            targetArea += Clipper.Area(m_targetShape[i]);
        }
        double paperArea = 0d;
        for (int i = 0; i < sheet.CombinedPath.Count; i++)
        {
            paperArea += Clipper.Area(sheet.CombinedPath[i]);
        }
        List<List<IntPoint>> combined = Polygon2D.combinePaths(sheet.CombinedPath, m_targetShape);
        double combinedArea = 0d;
        for (int i = 0; i < combined.Count; i++)
        {
            combinedArea += Clipper.Area(combined[i]);
        }
        float paperRatio = (float)(paperArea / combinedArea);
        float targetRatio = (float)(targetArea / combinedArea);
        return targetRatio * paperRatio;
    }

    private void showTargetShape(List<List<IntPoint>> shape)
    {
        if (shape == null)
        {
            return;
        }
        if (m_lShapeLines == null)
        {
            m_lShapeLines = new List<VectorLine>();
        }
        // Each edge is added as a separate point pair, matching `LineType.Discrete`, where every
        // two points form one segment. The lines sit at z -0.9, the same depth as the borders.
        for (int i = 0; i < shape.Count; i++)
        {
            Polygon2D polygon = new Polygon2D(shape[i], true);
            List<Vector3> points = new List<Vector3>();
            for (int j = 0; j < polygon.VertexCount; j++)
            {
                points.Add(new Vector3(polygon[j].x, polygon[j].y, -0.9f));
                points.Add(new Vector3(polygon[j + 1].x, polygon[j + 1].y, -0.9f));
            }
            VectorLine line = new VectorLine("targetShape " + i, points.ToArray(), m_matLine, 4f, LineType.Discrete, Joins.None);
            line.textureScale = 4f;
            line.Draw3D();
            m_lShapeLines.Add(line);
        }
    }

    /// <summary>
    /// The list is set to null, so the next `showTargetShape` starts a fresh one.
    /// </summary>
    private void deleteTargetShape()
    {
        if (m_lShapeLines == null)
        {
            return;
        }
        VectorLine.Destroy(m_lShapeLines.ToArray());
        m_lShapeLines.Clear();
        m_lShapeLines = null;
    }

    /// <summary>
    /// Writes a level XML named with the current time into a `polygons` folder under the data path,
    /// plus a screenshot with the same name stem. The raw paths go inside an XML comment. The
    /// `targetshape` section uses the paths after `CleanPolygons` with distance 100.
    /// </summary>
    private void writeToFile(List<List<IntPoint>> paths)
    {
        System.DateTime now = System.DateTime.Now;
        string timestamp = now.ToString("dd.MM.yy_H-mm-ss");
        string directory = Application.dataPath + "\\polygons";
        Directory.CreateDirectory(directory);
        string fileName = directory + "\\poly_" + timestamp + ".xml";
        StreamWriter writer = File.CreateText(fileName);
        writer.WriteLine("<level name=\"[UNNAMED LEVEL]\" foldactions=\"" + FoldCount + "\">");
        writer.WriteLine("<!-- generated " + timestamp + " with " + FoldCount + " foldings. -->");
        writer.WriteLine(string.Empty);
        writer.WriteLine("<!-- Comments:");
        // Each comment line is indented four spaces inside the XML comment block.
        string[] commentLines = m_strComment.Split(new char[] { '\n' });
        for (int i = 0; i < commentLines.Length; i++)
        {
            writer.WriteLine("    " + commentLines[i]);
        }
        writer.WriteLine("Comments -->");
        writer.WriteLine(string.Empty);
        writer.WriteLine("    <originshape>");
        Polygon2D origin = new Polygon2D(m_originShape, true);
        for (int i = 0; i < origin.VertexCount; i++)
        {
            // With scale (100,100) and translation (0,0), x = 250 becomes 2.5. The value is
            // rounded to two decimals by scaling by 100, rounding and dividing back.
            float x = Mathf.Round((origin[i].x / m_v2Scale.x + m_v2Translation.x) * 100f) / 100f;
            float y = Mathf.Round((origin[i].y / m_v2Scale.y + m_v2Translation.y) * 100f) / 100f;
            writer.WriteLine("        <point x=\"" + x + "\" y=\"" + y + "\"/>");
        }
        writer.WriteLine("    </originshape>");
        writer.WriteLine(string.Empty);
        writer.WriteLine("    <!-- non-simplified polygon");
        for (int i = 0; i < paths.Count; i++)
        {
            writer.WriteLine("        <shape>");
            Polygon2D polygon = new Polygon2D(paths[i], true);
            for (int j = 0; j < polygon.VertexCount; j++)
            {
                float x = Mathf.Round((polygon[j].x / m_v2Scale.x + m_v2Translation.x) * 100f) / 100f;
                float y = Mathf.Round((polygon[j].y / m_v2Scale.y + m_v2Translation.y) * 100f) / 100f;
                writer.WriteLine("            <point x=\"" + x + "\" y=\"" + y + "\"/>");
            }
            writer.WriteLine("        </shape>");
            writer.WriteLine(string.Empty);
        }
        writer.WriteLine("    non-simplified polygon -->");
        writer.WriteLine(string.Empty);
        writer.WriteLine("    <!-- simplified polygon -->");
        writer.WriteLine("    <targetshape>");
        paths = Clipper.CleanPolygons(paths, 100d);
        for (int i = 0; i < paths.Count; i++)
        {
            writer.WriteLine("        <shape>");
            Polygon2D polygon = new Polygon2D(paths[i], true);
            for (int j = 0; j < polygon.VertexCount; j++)
            {
                float x = Mathf.Round((polygon[j].x / m_v2Scale.x + m_v2Translation.x) * 100f) / 100f;
                float y = Mathf.Round((polygon[j].y / m_v2Scale.y + m_v2Translation.y) * 100f) / 100f;
                writer.WriteLine("            <point x=\"" + x + "\" y=\"" + y + "\"/>");
            }
            writer.WriteLine("        </shape>");
        }
        writer.WriteLine("    </targetshape>");
        writer.WriteLine("</level>");
        writer.Close();
        Application.CaptureScreenshot(Application.dataPath + "\\polygons\\poly_" + timestamp + "_screen.png");
    }

    /// <summary>
    /// Takes an absolute angle and applies only the change since the last call: 30 then 45 rotates
    /// by 30 and then 15. Does nothing while a fold is pending.
    /// </summary>
    private void rotate(float angle)
    {
        if (m_bFoldingInProgess)
        {
            return;
        }
        float delta = angle - m_fRotation;
        m_fRotation = angle;
        Debug.Log("Rotate: " + delta + " degrees");
        // The origin points are integers, so the centre is converted into the same integer space
        // before rotating them; the sheets receive the float centre.
        IntPoint centerInt = Polygon2D.convert2Int(m_v2RotationCenter);
        Vector2 center = new Vector2(centerInt.X, centerInt.Y);
        for (int i = 0; i < m_originShape.Count; i++)
        {
            Vector2 rotated = FoldingTools.rotate(new Vector2(m_originShape[i].X, m_originShape[i].Y), delta, center);
            m_originShape[i] = new IntPoint(rotated.x, rotated.y);
        }
        // Popping into a buffer and pushing back reverses twice, so every stored sheet is rotated
        // and the stack order is kept. The buffer is empty again before the redo stack reuses it.
        Stack<PaperSheet2D> buffer = new Stack<PaperSheet2D>();
        while (m_sStepsUndo.Count > 0)
        {
            PaperSheet2D sheet = m_sStepsUndo.Pop();
            sheet.rotate(delta, m_v2RotationCenter);
            buffer.Push(sheet);
        }
        while (buffer.Count > 0)
        {
            m_sStepsUndo.Push(buffer.Pop());
        }
        while (m_sStepsRedo.Count > 0)
        {
            PaperSheet2D sheet = m_sStepsRedo.Pop();
            sheet.rotate(delta, m_v2RotationCenter);
            buffer.Push(sheet);
        }
        while (buffer.Count > 0)
        {
            m_sStepsRedo.Push(buffer.Pop());
        }
        m_paper.rotate(delta, m_v2RotationCenter);
        m_paper.PaperMesh = m_meshFilter.mesh;
    }

    /// <summary>
    /// Replaces any earlier miniature with a square 15% of the editor width wide. For a 1000×600
    /// editor it is 150 wide and centred at (-225, 210), near the upper left.
    /// </summary>
    public void displayMiniImage()
    {
        Material miniMaterial = Resources.Load<Material>("materials/MiniImage");
        if (m_goMini != null)
        {
            Object.Destroy(m_goMini);
        }
        float width = CStateManager.fetch().m_v2EditorResolution.x;
        float height = CStateManager.fetch().m_v2EditorResolution.y;
        Vector2 size = new Vector2(width * 0.15f, width * 0.15f);
        Vector2 position = new Vector2(-width * 0.3f + size.x / 2f, height * 0.475f - size.y / 2f);
        Polygon2D combined = new Polygon2D(m_paper.CombinedPath, true);
        m_goMini = FoldingTools.createMiniature(combined.Verteces3D, size, miniMaterial, position);
    }
}
