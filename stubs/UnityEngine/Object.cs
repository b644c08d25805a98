// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, Transform and RectTransform. The lifecycle calls they trigger run in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		private string m_name;

		public string name { get { return getName(); } set { setName(value); } }

		internal virtual string getName() { return m_name ?? ""; }

		internal virtual void setName(string value) { m_name = value; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null)) return b.m_destroyed;
			if (ReferenceEquals(b, null)) return a.m_destroyed;
			return false;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

		public override bool Equals(object other)
		{
			if (other == null) return m_destroyed;
			return other is Object o && this == o;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original) { return Serialization.instantiate(original); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Serialization.instantiate(original); }

		public static void Destroy(Object obj) { Engine.destroy(obj); }

		public static void DestroyObject(Object obj) { Engine.destroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			// This stub marks the root of a child object's hierarchy, unlike Unity, which accepts
			// only root objects (or components on them) and warns otherwise.
			go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in Engine.findAll(type)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Engine.findAll(type)).ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		// Part of a loaded prefab or a copy being made: outside every scene, no lifecycle calls.
		internal bool m_isAsset;
		internal bool m_dontDestroy;
		internal Transform m_transform;

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			// Every new object gets a RectTransform here, whereas Unity gives a plain new
			// GameObject a Transform.
			m_transform = new RectTransform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!asset) Engine.s_roots.Add(this);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return m_transform; } }

		public int layer { get; set; }

		/// <summary>
		/// Any string can be set as a tag in this stub, unlike Unity, which throws for a tag that
		/// is not defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (m_isAsset || m_destroyed) return;
			if (!was && activeInHierarchy) Engine.activate(this);
			else if (was && !activeInHierarchy) Engine.deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (!m_isAsset && activeInHierarchy) Engine.wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in m_components) if (c is T t && !c.m_destroyed) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (var c in m_components) if ((c.GetType().Name == type || c.GetType().FullName == type) && !c.m_destroyed) return c;
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (var t in GetComponentsInChildren<T>(includeInactive)) return t;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			collect(this, includeInactive, list);
			return list.ToArray();
		}

		private static void collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (var c in go.m_components) if (c is T t && !c.m_destroyed) list.Add(t);
			foreach (var child in go.m_transform.m_children.ToArray()) collect(child.m_gameObject, includeInactive, list);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (var go in Engine.allObjects()) if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;
		internal bool m_enabledCalled;
		internal bool m_started;

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.m_transform; } }

		internal override string getName() { return m_gameObject == null ? base.getName() : m_gameObject.name; }

		internal override void setName(string value) { if (m_gameObject == null) base.setName(value); else m_gameObject.name = value; }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

		/// <summary>
		/// This stub also returns components found on inactive parents, unlike Unity, whose default
		/// search skips inactive objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.m_parent)
			{
				var c = t.m_gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_gameObject == null || m_gameObject.m_isAsset || !m_awoken) return;
				if (value && m_gameObject.activeInHierarchy) Engine.enable(this);
				else if (!value) Engine.disable(this);
			}
		}

		// What an engine component does itself when it is enabled or has been disabled.
		internal virtual void enabling() { }

		internal virtual void disabled() { }

		internal bool isActiveAndEnabled { get { return m_Enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.startCoroutine(this, routine); }

		public void StopAllCoroutines() { Engine.stopCoroutines(this); }
	}

	public class ScriptableObject : Object
	{
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		[SerializeField] private Vector3 m_LocalPosition;
		[SerializeField] private Vector3 m_LocalScale = Vector3.one;
		[SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;

		public Transform parent { get { return m_parent; } set { SetParent(value); } }

		internal Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index) { return m_children[index]; }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

		/// <summary>
		/// Scales are multiplied axis by axis and rotation is ignored, unlike Unity, where a
		/// rotated parent skews lossyScale.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_LocalScale;
				for (Transform t = m_parent; t != null; t = t.m_parent) s = Vector3.Scale(s, t.m_LocalScale);
				return s;
			}
		}

		// Rotation is kept but does not move children: the stand-in draws nothing.
		public Vector3 position
		{
			get { return m_parent == null ? m_LocalPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, m_LocalPosition); }
			set { m_LocalPosition = m_parent == null ? value : Vector3.Unscale(value - m_parent.position, m_parent.lossyScale); }
		}

		/// <summary>
		/// Euler angles are added here, unlike Unity, which multiplies the local rotation by the
		/// new one; the two agree only when every turn is about the same single axis.
		/// </summary>
		public void Rotate(Vector3 eulers) { m_LocalRotation = Quaternion.Euler(m_LocalRotation.eulerAngles + eulers); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			Vector3 world = position;
			GameObject go = m_gameObject;
			bool was = go.activeInHierarchy;
			if (m_parent != null) m_parent.m_children.Remove(this);
			else Engine.s_roots.Remove(go);
			m_parent = p;
			if (p != null)
			{
				p.m_children.Add(this);
				go.m_isAsset = p.m_gameObject.m_isAsset;
			}
			else if (!go.m_isAsset) Engine.s_roots.Add(go);
			// Only the world position is kept, unlike Unity, which also keeps world rotation and
			// scale when worldPositionStays is true.
			if (worldPositionStays) position = world;
			if (go.m_isAsset) return;
			if (!was && go.activeInHierarchy) Engine.activate(go);
			else if (was && !go.activeInHierarchy) Engine.deactivate(go);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetSiblingIndex(int index)
		{
			// Root objects are left in place by this stub, unlike Unity, which reorders roots
			// within their scene.
			if (m_parent == null) return;
			var list = m_parent.m_children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		/// <summary>
		/// The rect is always centred at half the size, e.g. a size of 100 by 100 gives x and y of
		/// -50, unlike Unity, where the rect follows the pivot and anchors.
		/// </summary>
		public Rect rect { get { return new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y); } }
	}
}
