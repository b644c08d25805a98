// Stand-in for the Unity engine: the player loop. Lifecycle messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines, simulated time at 1/60 s a frame, Destroy at the end
// of the frame, scene loading and object lookup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal const float FrameStep = 1f / 60f;

		internal static readonly List<GameObject> s_roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<Object> s_destroyQueue = new List<Object>();
		internal static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		internal static string s_sceneName = "";
		internal static string s_pendingScene;
		internal static bool s_loading;
		internal static int s_frameCount;
		internal static float s_time, s_unscaledTime, s_deltaTime, s_timeScale = 1f;

		internal static void reset()
		{
			Collider2D.s_touching.Clear();
			foreach (var go in s_roots.ToArray()) destroyNow(go);
			s_roots.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_pendingScene = null;
			s_sceneName = "";
			s_frameCount = 0;
			s_time = s_unscaledTime = s_deltaTime = 0f;
			s_timeScale = 1f;
		}

		// ---- messages ----

		internal static object send(Component c, string message, object arg = null)
		{
			if (!(c is MonoBehaviour) || c.m_destroyed) return null;
			Type type = c.GetType();
			string key = type.FullName + "." + message;
			MethodInfo m;
			if (!s_methods.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name == message && mi.GetParameters().Length == (arg == null ? 0 : 1)) { m = mi; break; }
					}
				}
				s_methods[key] = m;
			}
			if (m == null) return null;
			try
			{
				return m.Invoke(c, arg == null ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void wake(Component c)
		{
			if (s_loading || c.m_destroyed) return;
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				if (c is MonoBehaviour mb) s_behaviours.Add(mb);
				send(c, "Awake");
			}
			if (c is Behaviour b && b.m_Enabled && !c.m_destroyed && c.m_gameObject.activeInHierarchy) enable(b);
		}

		internal static void enable(Behaviour b)
		{
			if (b.m_enabledCalled) return;
			b.m_enabledCalled = true;
			b.enabling();
			send(b, "OnEnable");
		}

		internal static void disable(Behaviour b)
		{
			if (!b.m_enabledCalled) return;
			b.m_enabledCalled = false;
			send(b, "OnDisable");
			b.disabled();
		}

		internal static void activate(GameObject go)
		{
			if (s_loading || go.m_destroyed || !go.activeInHierarchy) return;
			foreach (var c in go.m_components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				wake(c);
			}
			foreach (var child in go.transform.m_children.ToArray()) activate(child.m_gameObject);
		}

		internal static void deactivate(GameObject go)
		{
			foreach (var c in go.m_components.ToArray())
			{
				if (c is Behaviour b) disable(b);
				if (c is MonoBehaviour mb) stopCoroutines(mb);
			}
			foreach (var child in go.transform.m_children.ToArray()) deactivate(child.m_gameObject);
		}

		// ---- destruction ----

		internal static void destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !obj.m_destroyed && !s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
		}

		internal static void destroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				deactivate(go);
				destroyTree(go);
				Transform t = go.transform;
				if (t.m_parent != null) t.m_parent.m_children.Remove(t);
				else s_roots.Remove(go);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is Behaviour b) disable(b);
				if (c is MonoBehaviour mb) stopCoroutines(mb);
				if (c.m_awoken) send(c, "OnDestroy");
				c.m_destroyed = true;
				c.m_gameObject.m_components.Remove(c);
				if (c is MonoBehaviour mb2) s_behaviours.Remove(mb2);
			}
			else if (!(obj is Component))
			{
				obj.m_destroyed = true;
			}
		}

		private static void destroyTree(GameObject go)
		{
			foreach (var c in go.m_components.ToArray())
			{
				if (c.m_awoken) send(c, "OnDestroy");
				c.m_destroyed = true;
				if (c is MonoBehaviour mb) s_behaviours.Remove(mb);
			}
			go.m_destroyed = true;
			foreach (var child in go.transform.m_children.ToArray()) destroyTree(child.m_gameObject);
		}

		// ---- lookup ----

		internal static IEnumerable<GameObject> allObjects()
		{
			foreach (var root in s_roots.ToArray())
			{
				foreach (var go in walk(root)) yield return go;
			}
		}

		internal static IEnumerable<GameObject> walk(GameObject go)
		{
			if (go.m_destroyed) yield break;
			yield return go;
			foreach (var child in go.transform.m_children.ToArray())
			{
				foreach (var g in walk(child.m_gameObject)) yield return g;
			}
		}

		internal static IEnumerable<Object> findAll(Type type)
		{
			foreach (var go in allObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) yield return c;
			}
		}

		// ---- coroutines ----

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine);
			s_coroutines.Add(co);
			co.step();
			return co;
		}

		internal static void stopCoroutines(MonoBehaviour owner)
		{
			foreach (var co in s_coroutines.ToArray()) if (co.m_owner == owner) co.finish();
		}

		// Whether some coroutine waits for a time to pass (it will go on by itself).
		internal static bool timedWait()
		{
			foreach (var co in s_coroutines) if (!co.m_done && (co.m_resumeTime > s_time || co.waitsRealtime)) return true;
			return false;
		}

		private static void stepCoroutines()
		{
			foreach (var co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_stepFrame == s_frameCount) continue;
				if (co.m_owner.m_destroyed) { co.finish(); continue; }
				if (co.m_waitFor != null && (!co.m_waitFor.m_done || co.m_waitFor.m_failed)) continue;
				if (co.m_resumeTime > s_time) continue;
				co.step();
			}
		}

		// ---- the frame ----

		internal static void frame()
		{
			s_frameCount++;
			s_unscaledTime += FrameStep;
			s_deltaTime = FrameStep * s_timeScale;
			s_time += s_deltaTime;
			foreach (var mb in s_behaviours.ToArray())
			{
				if (mb.m_destroyed || mb.m_started || !mb.isActiveAndEnabled) continue;
				mb.m_started = true;
				if (send(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
			}
			Collider2D.step();
			foreach (var mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_started && mb.isActiveAndEnabled) send(mb, "Update");
			}
			stepCoroutines();
			foreach (var mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_started && mb.isActiveAndEnabled) send(mb, "LateUpdate");
			}
			endOfFrame();
		}

		private static void endOfFrame()
		{
			while (s_destroyQueue.Count > 0)
			{
				var obj = s_destroyQueue[0];
				s_destroyQueue.RemoveAt(0);
				destroyNow(obj);
			}
			if (s_pendingScene != null)
			{
				string name = s_pendingScene;
				s_pendingScene = null;
				loadScene(name);
			}
		}

		internal static void loadScene(string name)
		{
			Action maker = null;
			foreach (var s in s_scenes) if (s.Key == name) maker = s.Value;
			if (maker == null)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (var go in s_roots.ToArray()) if (!go.m_dontDestroy) destroyNow(go);
			s_sceneName = name;
			int before = s_roots.Count;
			s_loading = true;
			try { maker(); }
			finally { s_loading = false; }
			foreach (var go in s_roots.GetRange(before, s_roots.Count - before))
			{
				foreach (var c in go.GetComponentsInChildren<Component>(true)) Serialization.fillDefaults(c, 0);
			}
			foreach (var go in s_roots.GetRange(before, s_roots.Count - before)) activate(go);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal Coroutine m_waitFor;
		internal float m_resumeTime;
		internal int m_stepFrame;
		internal bool m_done;
		// Ended by an exception: whoever waits on it waits for ever, as in Unity.
		internal bool m_failed;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}

		internal bool waitsRealtime { get { return m_stack.Count > 0 && m_stack.Peek() is WaitForSecondsRealtime w && w.keepWaiting; } }

		internal void step()
		{
			m_waitFor = null;
			m_resumeTime = 0f;
			m_stepFrame = Engine.s_frameCount;
			while (m_stack.Count > 0 && !m_done)
			{
				IEnumerator e = m_stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); m_failed = true; finish(); return; }
				if (m_done) return;
				if (!more) { m_stack.Pop(); continue; }
				object y = e.Current;
				if (y is WaitForSeconds w) { m_resumeTime = Engine.s_time + w.m_Seconds; return; }
				if (y is Coroutine c)
				{
					if (c.m_done && !c.m_failed) continue;
					m_waitFor = c;
					return;
				}
				if (y is IEnumerator sub) { m_stack.Push(sub); continue; }
				return;
			}
			finish();
		}

		internal void finish()
		{
			if (m_done) return;
			m_done = true;
			m_stack.Clear();
			Engine.s_coroutines.Remove(this);
			if (m_failed) return;
			foreach (var co in Engine.s_coroutines.ToArray()) if (co.m_waitFor == this && !co.m_done) co.step();
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float m_until;

		public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_predicate;

		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }

		public override bool keepWaiting { get { return !m_predicate(); } }
	}

	// Work the stand-in does at once: the operation is done when it is made.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }

		/// <summary>
		/// Kept but ignored, since the work is already done. In Unity, false holds a scene load
		/// short of activation.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.s_deltaTime; } }

		/// <summary>
		/// Unscaled time, here and in realtimeSinceStartup, grows by a fixed 1/60 s a frame, not by
		/// the clock as in Unity. Realtime waits therefore count frames.
		/// </summary>
		public static float unscaledDeltaTime { get { return Engine.FrameStep; } }

		public static float time { get { return Engine.s_time; } }

		public static float realtimeSinceStartup { get { return Engine.s_unscaledTime; } }

		public static float timeScale { get { return Engine.s_timeScale; } set { Engine.s_timeScale = value; } }

		public static int frameCount { get { return Engine.s_frameCount; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.s_pendingScene = sceneName; }

		/// <summary>
		/// An index outside the scene list throws here. Unity logs an error instead.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex) { Engine.s_pendingScene = Engine.s_scenes[sceneBuildIndex].Key; }
	}
}
