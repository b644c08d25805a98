// Stand-in for the Unity engine: the host loop that plays the device's part. It reads lines
// (`tap PATH`, `hold PATH SECONDS`, `frames N`, `screen`, `quit`), runs frames, and prints the screen:
// the active scene, every active Text, every active Button with its path and whether it can be
// pressed, and every active Slider with its value. A path is the chain of object names from the
// root; a name shared by earlier siblings gets "#n" (its place among them, from 1).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Hosting
{
	public static class Host
	{
		// A line runs frames until the screen has not changed for this many frames while no coroutine
		// waits out a time, or at most MaxFrames. After WaitFrames a pending timed wait ends the line
		// too while a button can be pressed: in a battle some coroutine always waits, and the player
		// acts while it runs.
		public const int QuietFrames = 90;
		public const int WaitFrames = 60;
		public const int MaxFrames = 60 * 600;

		// The scenes in build order; scene 0 is loaded first.
		public static void AddScene(string name, Action maker) { Engine.s_scenes.Add(new KeyValuePair<string, Action>(name, maker)); }

		// Clears every object, scene and cached asset, and points the engine at its folders.
		public static void Configure(string dataPath, string persistentDataPath, int? seed = null)
		{
			Engine.reset();
			Engine.s_scenes.Clear();
			Serialization.forget();
			PlayerPrefs.forget();
			Application.s_dataPath = dataPath;
			Application.s_persistentDataPath = persistentDataPath;
			Random.s_random = seed.HasValue ? new System.Random(seed.Value) : new System.Random();
		}

		// Loads scene 0 and runs frames until the screen is still.
		public static string Start()
		{
			Engine.loadScene(Engine.s_scenes[0].Key);
			return Settle();
		}

		public static string SceneName { get { return Engine.s_sceneName; } }

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) Engine.frame();
		}

		public static string Settle()
		{
			string screen = Screen();
			for (int quiet = 0, n = 0; quiet < QuietFrames && n < MaxFrames; n++)
			{
				Engine.frame();
				string now = Screen();
				bool waits = Engine.timedWait();
				if (waits && n >= WaitFrames && now.Contains(" (on)\n")) return now;
				quiet = now == screen && !waits ? quiet + 1 : 0;
				screen = now;
			}
			return screen;
		}

		public static string Screen()
		{
			var sb = new StringBuilder();
			sb.Append("scene ").Append(Engine.s_sceneName).Append('\n');
			foreach (var go in Engine.allObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.m_components)
				{
					if (c is Text t && t.enabled && t.text.Length > 0) sb.Append("text ").Append(path(go)).Append(" = ").Append(t.text.Replace("\n", "\\n")).Append('\n');
					if (c is Button b && b.enabled) sb.Append("button ").Append(path(go)).Append(b.interactable ? " (on)" : " (off)").Append('\n');
					if (c is Slider sl && sl.enabled) sb.Append("slider ").Append(path(go)).Append(" = ").Append(sl.value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)).Append('\n');
				}
			}
			return sb.ToString();
		}

		private static string path(GameObject go)
		{
			Transform t = go.transform;
			List<GameObject> siblings = t.m_parent == null ? Engine.s_roots : t.m_parent.m_children.ConvertAll(x => x.gameObject);
			int same = 0;
			foreach (var s in siblings)
			{
				if (s == go) break;
				if (s.name == go.name) same++;
			}
			string name = same == 0 ? go.name : go.name + "#" + same;
			return t.m_parent == null ? name : path(t.m_parent.gameObject) + "/" + name;
		}

		private static GameObject Find(string p)
		{
			foreach (var go in Engine.allObjects()) if (path(go) == p) return go;
			return null;
		}

		// A tap: pointer down, a frame, pointer up, then the click of an active, interactable button.
		public static string Tap(string p) { return Hold(p, 0f); }

		public static string Hold(string p, float seconds)
		{
			GameObject go = Find(p);
			if (go == null || !go.activeInHierarchy) return "no active object " + p + "\n";
			if (!Array.Exists(Object.FindObjectsOfType(typeof(EventSystem)), e => ((EventSystem)e).enabled)) return "input is off: no enabled EventSystem\n";
			Button button = go.GetComponent<Button>();
			if (button != null && (!button.interactable || !button.enabled)) return "not interactable " + p + "\n";
			var data = new PointerEventData();
			foreach (var c in go.m_components.ToArray()) if (c is IPointerDownHandler h) h.OnPointerDown(data);
			if (button != null) button.m_pressed = true;
			Frames(Math.Max(1, (int)Math.Round(seconds * 60f)));
			foreach (var c in go.m_components.ToArray()) if (c is IPointerUpHandler h) h.OnPointerUp(data);
			if (button != null && button.m_pressed && button.interactable && button.isActiveAndEnabled)
			{
				button.m_pressed = false;
				button.m_OnClick.Invoke();
			}
			return null;
		}

		// Acts on one line; returns what to print, or null on quit.
		public static string Execute(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return "";
			switch (words[0])
			{
				case "tap":
					return (Tap(line.Trim().Substring(4).Trim()) ?? "") + Settle();
				case "hold":
					{
						string rest = line.Trim().Substring(5).Trim();
						int cut = rest.LastIndexOf(' ');
						return (Hold(rest.Substring(0, cut), float.Parse(rest.Substring(cut + 1), System.Globalization.CultureInfo.InvariantCulture)) ?? "") + Settle();
					}
				case "frames":
					Frames(int.Parse(words[1]));
					return Screen();
				case "screen":
					return Screen();
				case "quit":
					PlayerPrefs.Save();
					return null;
			}
			return "unknown command: " + line + "\n";
		}

		public static void Run(TextReader input, TextWriter output)
		{
			output.Write(Start());
			output.Flush();
			string line;
			while ((line = input.ReadLine()) != null)
			{
				string screen = Execute(line);
				if (screen == null) return;
				output.Write(screen);
				output.Flush();
			}
			PlayerPrefs.Save();
		}
	}
}
