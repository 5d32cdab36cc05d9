// Stand-in for the Vectrosity line library: a line keeps its points on an object named after
// it (VectorLineObject), where a screen print can read them. Drawing does nothing.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }
	public enum Joins { Fill, Weld, None }

	public class VectorLine
	{
		// points3 always holds the points: world points, or for a line made from Vector2 its screen
		// pixels at z 0 (those are also in points2).
		public Vector2[] points2;
		public Vector3[] points3;
		public float textureScale;
		public bool active = true;
		public GameObject vectorObject;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
		{
			points3 = points;
			init(name);
		}

		public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
		{
			points2 = points;
			points3 = new Vector3[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				points3[i] = new Vector3(points[i].x, points[i].y, 0f);
			}
			init(name);
		}

		void init(string name)
		{
			vectorObject = new GameObject(name);
			vectorObject.AddComponent<VectorLineObject>().line = this;
		}

		// Drawing, normals and the cameras only matter to a real renderer.
		public void Draw()
		{
		}

		public void Draw3D()
		{
		}

		public void AddNormals()
		{
		}

		public static void SetCamera(Camera camera)
		{
		}

		public static void SetCamera3D(Camera camera)
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line != null)
			{
				Object.Destroy(line.vectorObject);
				line = null;
			}
		}

		public static void Destroy(VectorLine[] lines)
		{
			for (int i = 0; i < lines.Length; i++)
			{
				Destroy(ref lines[i]);
			}
		}
	}
}
