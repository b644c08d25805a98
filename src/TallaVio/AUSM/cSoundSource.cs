/*
 * Caches one instantiated prefab per resource path, built as Ausm/Bgm, Ausm/Se or Ausm/Jingle
 * followed by the prefab name. load instantiates a prefab from Resources on the first request and
 * reuses that instance afterwards. unload destroys the instance and drops its entry, while get
 * reads the cache without loading. Every instance is parented to a root object kept across scene
 * loads, and Init must run before any other call because it creates the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TallaVio.AUSM
{
	public static class cSoundSource
	{
        private static Dictionary<string, GameObject> s_entry;
        private static GameObject s_SoundRoot = null;

		public static void Init()
		{
            // Re-initialising destroys the previous root, and with it every cached instance,
            // before the map is cleared.
            if (s_SoundRoot != null)
            {
                GameObject.Destroy(s_SoundRoot);
                s_SoundRoot = null;
            }
            s_SoundRoot = new GameObject("AUSM Root");
            Object.DontDestroyOnLoad(s_SoundRoot);

			if (s_entry != null)
			{
				s_entry.Clear();
			}
			else
			{
				s_entry = new Dictionary<string, GameObject>();
			}
        }

        public static mbAudioList LoadBgm(string prefabName)
        {
            return load(prefabName, eSoundKind.BGM);
        }
		public static void UnloadBgm(string prefabName)
        {
            unload(prefabName, eSoundKind.BGM);
        }
        public static mbAudioList LoadJingle(string prefabName)
		{
			return load(prefabName, eSoundKind.JINGLE);
		}
		public static void UnloadJingle(string prefabName)
        {
            unload(prefabName, eSoundKind.JINGLE);
        }
        public static mbAudioList LoadSe(string prefabName)
		{
			return load(prefabName, eSoundKind.SE);
		}
		public static void UnloadSe(string prefabName)
        {
            unload(prefabName, eSoundKind.SE);
        }
		public static void UnloadSeAsset()
		{
			if (s_entry == null)
			{
				return;
			}
			// Matching keys are collected first because removing entries while enumerating Keys
			// throws.
			List<string> delList = new List<string>();
			foreach (string str in s_entry.Keys)
			{
				// Sound effect keys have the form "Ausm/Se/...".
				if (str.IndexOf(getResourcePath("Se", string.Empty)) == 0)
				{
					delList.Add(str);
				}
			}
			foreach (string str in delList)
			{
				unloadByPath(str);
			}
		}
		public static mbAudioList GetSe(string prefabName)
		{
			return get(prefabName, eSoundKind.SE);
		}
		public static List<AudioSource> GetAllSource()
		{
            List<AudioSource> src = new List<AudioSource>();
            foreach(GameObject go in s_entry.Values)
            {
                // Each cached prefab must carry an mbAudioList. Sources of all kinds are gathered
                // here, and cSound.StopAll stops them.
                mbAudioList list = go.GetComponent<mbAudioList>();
                src.AddRange(list.audioList);
            }
            return src;
        }

        static mbAudioList get(string name, eSoundKind kind)
        {
            string path = getResourcePath(name, kind);
            if (!s_entry.TryGetValue(path, out GameObject go))
            {
                return null;
            }
            return go.GetComponent<mbAudioList>();
        }
        static mbAudioList load(string prefabName, eSoundKind kind)
		{
			string path = getResourcePath(prefabName, kind);

			if (!s_entry.TryGetValue(path, out GameObject go))
			{
				GameObject prefab = null;
				// A path with no prefab in Resources loads null, which is passed on to
				// cSys.instantiate.
				prefab = Resources.Load<GameObject>(path);

				go = cSys.instantiate(prefab, s_SoundRoot);
				// Registering the instance under its path makes later loads of the same name
				// return the same component.
				s_entry.Add(path, go);
			}
			return go.GetComponent<mbAudioList>();
		}

		static void unload(string name, eSoundKind kind)
		{
			string path = getResourcePath(name, kind);
			unloadByPath(path);
		}
		static void unloadByPath(string path)
		{
			if (!s_entry.TryGetValue(path, out GameObject go))
			{
				// Unloading a path that is not cached only logs a warning.
				cSys.LogWarning("cannot unload:" + path);
				return;
			}
			s_entry.Remove(path);
			Object.Destroy(go);
		}
		static string getResourcePath(string name, eSoundKind kind)
		{
			switch (kind)
			{
				case eSoundKind.BGM:
					{
						return getResourcePath("Bgm", name);
					}
				case eSoundKind.SE:
					{
						return getResourcePath("Se", name);
					}
				case eSoundKind.JINGLE:
					{
						return getResourcePath("Jingle", name);
					}
			}

			cSys.AssertFormat(false, "Unknown Kind:{0}", kind);
			return null;
		}
		static string getResourcePath(string subdir, string name)
		{
			// Example: kind SE with name "se_hit" gives "Ausm/Se/se_hit".
			return string.Format("Ausm/{0}/{1}", subdir, name);
		}
	}
}
