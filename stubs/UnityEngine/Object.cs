// Stand-in for the Unity engine (UnityEngine): scene objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static readonly List<Object> s_destroyQueue = new List<Object>();
		string m_name = "";
		internal bool m_bDestroyed;
		public HideFlags hideFlags;

		public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }

		public static void Destroy(Object obj)
		{
			if (obj != null && !s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj != null) obj.destroyNow();
		}

		internal virtual void destroyNow()
		{
			m_bDestroyed = true;
		}

		internal static void flushDestroyed()
		{
			Object[] queue = s_destroyQueue.ToArray();
			s_destroyQueue.Clear();
			foreach (Object obj in queue) DestroyImmediate(obj);
		}

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			if (go != null) return go.cloneTree(null);
			Object copy = (Object)original.MemberwiseClone();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in GameObject.s_live.ToArray())
			{
				if (go == null) continue;
				if (go is T) found.Add(go as T);
				foreach (Component c in go.m_components) if (c is T && c != null) found.Add(c as T);
			}
			return found.ToArray();
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.m_bDestroyed;
			bool bNull = ReferenceEquals(b, null) || b.m_bDestroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return obj != null;
		}

		public override bool Equals(object other)
		{
			return other is Object ? this == (Object)other : other == null && m_bDestroyed;
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> s_live = new List<GameObject>();
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_bAsset;
		readonly Transform m_transform;

		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_bAsset = asset;
			m_transform = new Transform();
			attach(m_transform);
			if (!asset) s_live.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }

		void attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !m_bAsset) mb.awake();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			attach(c);
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in m_components) if (c is T && c != null) return c as T;
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components) if (c is T && c != null) found.Add(c as T);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in m_transform)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return null;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in s_live) if (go.name == name && !go.m_bDestroyed) return go;
			return null;
		}

		internal override void destroyNow()
		{
			if (m_bDestroyed) return;
			foreach (Transform child in m_transform.children.ToArray()) child.gameObject.destroyNow();
			foreach (Component c in m_components)
			{
				if (c is MonoBehaviour && !m_bAsset) EngineLoop.invoke((MonoBehaviour)c, "OnDestroy");
				c.m_bDestroyed = true;
			}
			m_transform.parent = null;
			s_live.Remove(this);
			base.destroyNow();
		}

		internal void removeComponent(Component c)
		{
			m_components.Remove(c);
		}

		internal GameObject cloneTree(Transform parent)
		{
			GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
			copy.layer = layer;
			copy.transform.localPosition = m_transform.localPosition;
			copy.transform.localRotation = m_transform.localRotation;
			copy.transform.localScale = m_transform.localScale;
			if (parent != null) copy.transform.setParentLocal(parent);
			foreach (Component c in m_components)
			{
				if (c is Transform) continue;
				Component cc = c.cloneComponent();
				copy.attach(cc);
			}
			foreach (Transform child in m_transform) child.gameObject.cloneTree(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>() where T : class
		{
			return m_gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() where T : class
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		internal Component cloneComponent()
		{
			return (Component)MemberwiseClone();
		}

		internal override void destroyNow()
		{
			if (m_gameObject != null) m_gameObject.removeComponent(this);
			base.destroyNow();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	/// Behaviours get Awake when added, Start once, then Update and OnGUI every frame from EngineLoop,
	/// and OnDestroy when their object is destroyed, found by name.
	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal bool m_bStarted;

		internal void awake()
		{
			s_behaviours.Add(this);
			EngineLoop.invoke(this, "Awake");
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				setParentLocal(value);
				position = pos;
				rotation = rot;
				Vector3 ps = m_parent == null ? Vector3.one : m_parent.lossyScale;
				localScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
			}
		}

		internal void setParentLocal(Transform value)
		{
			if (m_parent != null) m_parent.children.Remove(this);
			m_parent = value;
			if (m_parent != null) m_parent.children.Add(this);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = (m_parent == null ? point : m_parent.InverseTransformPoint(point)) - localPosition;
			p = Quaternion.Inverse(localRotation) * p;
			return new Vector3(div(p.x, localScale.x), div(p.y, localScale.y), div(p.z, localScale.z));
		}

		static float div(float a, float b)
		{
			return b == 0 ? 0 : a / b;
		}
	}
}
