/*
 * Static helpers that turn a polygon outline into a scaled 2D mesh, attach it to a new GameObject,
 * and move or rotate single 2D points. The createMiniature overloads pass their points to
 * generatePolyMesh, which normalizes and scales them and takes the mesh from a PaperSheet2D built
 * on them. generateMiniature then attaches that mesh and a material to a new object. confinePoint
 * and rotate are independent of that path.
 */
using System.Collections.Generic;
using UnityEngine;

public class FoldingTools {

	public FoldingTools()
	{
	}

	public static Mesh generatePolyMesh(Vector3[] pointArray, Vector2 maxSize)
	{
		float xMax = float.MinValue;
		float xMin = float.MaxValue;
		float yMax = float.MinValue;
		float yMin = float.MaxValue;

		for(int i=0; i<pointArray.Length; ++i)
		{
			if(pointArray[i].x < xMin) xMin = pointArray[i].x;
			if(pointArray[i].x > xMax) xMax = pointArray[i].x;
			if(pointArray[i].y < yMin) yMin = pointArray[i].y;
			if(pointArray[i].y > yMax) yMax = pointArray[i].y;
		}

		float width  = xMax-xMin;
		float height = yMax-yMin;

		// The target side is the smaller of maxSize's two dimensions, and maxWidth and maxHeight
		// hold the space left over along each axis.
		float newWidth = Mathf.Min(maxSize.x, maxSize.y);
		float maxWidth = maxSize.x-newWidth;
		float maxHeight = maxSize.y-newWidth;

		List<Vector2> vertices = new List<Vector2>();

		for(int i=0; i<pointArray.Length; ++i)
		{
			float tempX;
			float tempY;

			// Dividing both axes by the larger extent keeps the aspect ratio and maps the longer
			// side onto 0..1.
			tempX = (pointArray[i].x-xMin) / Mathf.Max(width, height);//Width
			tempY = (pointArray[i].y-yMin) / Mathf.Max(width, height);//Height

			// Example with maxSize (10, 6): side 6 and leftover (4, 0), so a normalized x of 0..1
			// maps to -1..5 and a y of 0..1 maps to -3..3.
			tempX = tempX * (newWidth) + maxWidth/2 - newWidth/2;
			tempY = tempY * (newWidth) + maxHeight/2 - newWidth/2;

			vertices.Add(new Vector2(tempX, tempY));
		}

		return new PaperSheet2D(vertices.ToArray()).PaperMesh;
	}

	/// <summary>
	/// Only the first contour of the jagged array is used.
	/// </summary>
	public static Mesh generatePolyMesh(Vector3[][] pointArray, Vector2 maxSize)
	{
		return generatePolyMesh(pointArray[0], maxSize);
	}

	/// <summary>
	/// Shortens the move from v2From toward v2To without changing its direction, so that it stops
	/// at the rect edge it would cross first; x is checked first, then y on the already scaled
	/// vector.
	/// </summary>
	public static Vector2 confinePoint(Vector2 v2From, Vector2 v2To, Rect rect)
	{
		Vector2 vector = v2To - v2From;

		float xDiffMax = rect.xMax - v2From.x;

		float xDiffMin = rect.xMin - v2From.x;

		float yDiffMax = rect.yMax - v2From.y;

		float yDiffMin = rect.yMin - v2From.y;

		if(vector.x > xDiffMax)
		{
			// Example: from (0,0) to (10,5) with xMax 4, the vector is scaled by 0.4 to give
			// (4,2).
			vector *=(xDiffMax / vector.x);
		}
		else if (vector.x < xDiffMin)
		{
			vector *= (xDiffMin / vector.x);
		}

		if(vector.y > yDiffMax)
		{
			vector *= (yDiffMax / vector.y);
		}
		else if (vector.y < yDiffMin)
		{
			vector *= (yDiffMin / vector.y);
		}

		return v2From + vector;
	}

	/// <summary>
	/// Converts angle from degrees to radians and applies the standard 2D rotation about v2Center,
	/// so (1,0) turned 90 about the origin gives about (0,1).
	/// </summary>
	public static Vector2 rotate(Vector2 v2Point, float angle, Vector2 v2Center)
	{
		Vector2 v2Vector = v2Point - v2Center;
		float radAngle = angle * (2*Mathf.PI)/360;

		float x = Mathf.Cos(radAngle) *v2Vector.x - Mathf.Sin(radAngle) *v2Vector.y;
		float y = Mathf.Sin(radAngle) *v2Vector.x + Mathf.Cos(radAngle) *v2Vector.y;

		return v2Center + new Vector2(x,y);
	}

	public static GameObject createMiniature(Vector3[] pointArray, Vector2 maxSize, Material mat, Vector2 v2At)
	{
		return generateMiniature(generatePolyMesh(pointArray, maxSize), mat, v2At);

	}

	public static GameObject createMiniature(Vector3[][] pointArray, Vector2 maxSize, Material mat, Vector2 v2At)
	{
		return generateMiniature(generatePolyMesh(pointArray, maxSize), mat, v2At);
	}

	/// <summary>
	/// The Vector2 position becomes a Vector3 with z 0, and the new object gets a MeshFilter
	/// holding the mesh and a MeshRenderer using mat.
	/// </summary>
	private static GameObject generateMiniature(Mesh mesh, Material mat, Vector2 v2At)
	{
		GameObject tempObject = new GameObject();
		tempObject.transform.position = v2At;
		var meshFilter = tempObject.AddComponent<MeshFilter>();
		var meshRenderer = tempObject.AddComponent<MeshRenderer>();
		meshFilter.mesh = mesh;
		meshRenderer.material = mat;

		return tempObject;
	}


}
