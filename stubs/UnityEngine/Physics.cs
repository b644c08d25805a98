// Stand-in for the Unity engine: 2D trigger colliders (boxes that send OnTriggerEnter2D and
// OnTriggerExit2D when they start and stop overlapping, and OnTriggerExit2D when one of them is
// disabled, deactivated or destroyed, as Physics2D.callbacksOnDisable does), the Animator (a state
// lasts 1 s of its placeholder clip, then goes on to the state the data names next, if any) and
// RectTransformUtility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[SerializeField] private Vector2 m_Offset;
		internal static HashSet<(Collider2D, Collider2D)> s_touching = new HashSet<(Collider2D, Collider2D)>();

		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

		internal virtual Vector2 extent { get { return new Vector2(0f, 0f); } }

		private bool overlaps(Collider2D other)
		{
			Vector3 a = transform.position, b = other.transform.position;
			Vector3 sa = transform.lossyScale, sb = other.transform.lossyScale;
			float ax = a.x + m_Offset.x * sa.x, ay = a.y + m_Offset.y * sa.y;
			float bx = b.x + other.m_Offset.x * sb.x, by = b.y + other.m_Offset.y * sb.y;
			return Math.Abs(ax - bx) <= Math.Abs(extent.x * sa.x) + Math.Abs(other.extent.x * sb.x)
				&& Math.Abs(ay - by) <= Math.Abs(extent.y * sa.y) + Math.Abs(other.extent.y * sb.y);
		}

		internal static void step()
		{
			// Every enabled collider pair is tested and messaged here, unlike Unity, which sends
			// trigger messages only when a collider is a trigger and one side has a Rigidbody2D.
			var live = new List<Collider2D>();
			foreach (var o in Engine.findAll(typeof(Collider2D))) if (((Collider2D)o).enabled) live.Add((Collider2D)o);
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					if (live[i].gameObject != live[j].gameObject && live[i].overlaps(live[j])) now.Add((live[i], live[j]));
				}
			}
			foreach (var pair in now) if (!s_touching.Contains(pair)) send(pair, "OnTriggerEnter2D");
			foreach (var pair in s_touching) if (!now.Contains(pair)) send(pair, "OnTriggerExit2D");
			s_touching = now;
		}

		// Called while the collider and its object are still whole, before they are destroyed.
		internal override void disabled()
		{
			foreach (var pair in new List<(Collider2D, Collider2D)>(s_touching))
			{
				if (pair.Item1 != this && pair.Item2 != this) continue;
				s_touching.Remove(pair);
				send(pair, "OnTriggerExit2D");
			}
		}

		private static void send((Collider2D a, Collider2D b) pair, string message)
		{
			if (pair.a) foreach (var c in pair.a.gameObject.m_components.ToArray()) Engine.send(c, message, pair.b);
			if (pair.b) foreach (var c in pair.b.gameObject.m_components.ToArray()) Engine.send(c, message, pair.a);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		[SerializeField] private Vector2 m_Size = new Vector2(1f, 1f);

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override Vector2 extent { get { return new Vector2(m_Size.x / 2f, m_Size.y / 2f); } }
	}

	public struct AnimatorStateInfo
	{
		internal int m_hash;
		internal float m_time;

		public float normalizedTime { get { return m_time; } }

		public int shortNameHash { get { return m_hash; } }
	}

	public struct AnimatorClipInfo
	{
		internal AnimationClip m_clip;

		public AnimationClip clip { get { return m_clip; } }
	}

	public sealed class Animator : Behaviour
	{
		[Serializable]
		internal sealed class State
		{
			public string m_Name;
			public string m_Clip;
			public string m_Next;
		}

		// The first state is the default one.
		[SerializeField] internal List<State> m_States = new List<State>();
		private State m_state;
		private float m_startTime;
		private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

		private static int hash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		private State current
		{
			get
			{
				if (m_state == null) m_state = m_States.Count > 0 ? m_States[0] : new State { m_Name = "Default" };
				while (m_state.m_Next != null && Time.time - m_startTime >= 1f)
				{
					m_startTime += 1f;
					m_state = find(m_state.m_Next) ?? new State { m_Name = m_state.m_Next };
				}
				return m_state;
			}
		}

		// An animator that is enabled again starts over from its default state, as in Unity.
		internal override void enabling()
		{
			m_state = null;
			m_startTime = Time.time;
		}

		private State find(string name) { return m_States.Find(s => s.m_Name == name); }

		public void Play(string stateName) { Play(stateName, -1, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_state = find(stateName) ?? new State { m_Name = stateName };
			m_startTime = Time.time - normalizedTime;
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			State s = hash(current.m_Name) == stateNameHash ? current : m_States.Find(x => hash(x.m_Name) == stateNameHash);
			if (s != null) Play(s.m_Name, layer, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			State s = current;
			return new AnimatorStateInfo { m_hash = hash(s.m_Name), m_time = Time.time - m_startTime };
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			State s = current;
			return new[] { new AnimatorClipInfo { m_clip = new AnimationClip { name = s.m_Clip ?? s.m_Name } } };
		}

		/// <summary>
		/// Values are stored but never read, so no bool changes the state, unlike Unity, where
		/// parameters drive transitions.
		/// </summary>
		public void SetBool(string name, bool value) { m_bools[name] = value; }
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// The world point comes back unchanged and the camera is ignored, unlike Unity, which
		/// projects the point through the camera.
		/// </summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return worldPoint; }

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 local = Vector3.Unscale((Vector3)screenPoint - rect.position, rect.lossyScale);
			localPoint = local;
			// Always true in this stub; Unity returns false when the screen point cannot reach the
			// rectangle's plane.
			return true;
		}
	}
}
