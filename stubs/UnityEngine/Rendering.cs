// Stand-in for the Unity engine (UnityEngine): an orthographic camera, box colliders with raycasts,
// and plain holders for meshes, renderers, materials, textures, audio and animation. Nothing is
// drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> s_cameras = new List<Camera>();
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public Color backgroundColor;

		public Camera()
		{
			s_cameras.Add(this);
		}

		/// <summary>
		/// Unity returns the first enabled camera tagged MainCamera; this stub returns the oldest
		/// camera still alive, whatever its tag.
		/// </summary>
		public static Camera main
		{
			get
			{
				s_cameras.RemoveAll(c => c == null);
				return s_cameras.Count > 0 ? s_cameras[0] : null;
			}
		}

		float unitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }

		/// <summary>
		/// Always maps as an unrotated orthographic camera, even when orthographic is false; Unity
		/// uses the camera's real projection and rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			Vector3 eye = transform.position;
			return new Vector3(eye.x + (screen.x - Screen.width * 0.5f) * unitsPerPixel, eye.y + (screen.y - Screen.height * 0.5f) * unitsPerPixel, eye.z + screen.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 eye = transform.position;
			return new Vector3((world.x - eye.x) / unitsPerPixel + Screen.width * 0.5f, (world.y - eye.y) / unitsPerPixel + Screen.height * 0.5f, world.z - eye.z);
		}
	}

	public class AudioListener : Behaviour
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// The box in world space (rotation ignored): its min and max corners.
		internal void worldBox(out Vector3 min, out Vector3 max)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(scale, center);
			Vector3 half = Vector3.Scale(scale, size) * 0.5f;
			half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
			min = c - half;
			max = c + half;
		}
	}

	public static class Physics
	{
		/// The nearest enabled BoxCollider the ray enters within distance.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			float best = distance;
			bool found = false;
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!box.enabled) continue;
				Vector3 min, max;
				box.worldBox(out min, out max);
				float enter = 0, exit = float.PositiveInfinity;
				bool miss = false;
				for (int axis = 0; axis < 3 && !miss; axis++)
				{
					float o = ray.origin[axis], d = ray.direction[axis];
					if (Mathf.Abs(d) < 1e-9f)
					{
						miss = o < min[axis] || o > max[axis];
						continue;
					}
					float t1 = (min[axis] - o) / d, t2 = (max[axis] - o) / d;
					enter = Mathf.Max(enter, Mathf.Min(t1, t2));
					exit = Mathf.Min(exit, Mathf.Max(t1, t2));
					miss = enter > exit;
				}
				if (miss || enter > best || (found && enter == best)) continue;
				best = enter;
				found = true;
				hit.collider = box;
				hit.transform = box.transform;
				hit.distance = enter;
				hit.point = ray.GetPoint(enter);
			}
			return found;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];

		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 min = vertices[0], max = vertices[0];
				foreach (Vector3 v in vertices)
				{
					min = Vector3.Min(min, v);
					max = Vector3.Max(max, v);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
		}

		public void Optimize() { }
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		/// As in Unity, reading mesh when none is assigned makes a new one and assigns it.
		public Mesh mesh { get { return m_mesh ?? (m_mesh = new Mesh()); } set { m_mesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material m_material;

		public Material material
		{
			get { return m_material ?? (m_material = new Material((Shader)null)); }
			set { m_material = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { }
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = Vector2.one;

		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool mute;
		public bool loop;
		public bool isPlaying { get; private set; }

		/// Prints the clip it plays, unless muted: the one trace of sound here.
		public void Play()
		{
			isPlaying = true;
			if (!mute && clip != null) System.Console.WriteLine("sound " + clip.name);
		}
		public void Stop() { isPlaying = false; }
	}

	public class Animator : Behaviour
	{
	}
}
