// Stand-in for the Unity engine's audio: AudioSource plays in simulated time (no sound is made), an
// AudioClip is a blank placeholder of 1 s unless its length is given, AudioMixer keeps its exposed
// float parameters and its named groups.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		[SerializeField] private float m_Length = 1f;

		public float length { get { return m_Length; } }
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_audioClip;
		[SerializeField] private bool m_Loop;
		[SerializeField] private float m_Volume = 1f;
		[SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
		private bool m_playing;
		private float m_startAt;
		private float m_pausedAt = -1f;
		private readonly List<float> m_oneShotEnds = new List<float>();

		public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }

		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp(value, 0f, 1f); } }

		public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

		private static float now { get { return Time.realtimeSinceStartup; } }

		private float length { get { return m_audioClip == null ? 0f : m_audioClip.length; } }

		public bool isPlaying
		{
			get
			{
				if (m_pausedAt >= 0f) return false;
				m_oneShotEnds.RemoveAll(end => end <= now);
				return (m_playing && (m_Loop || now < m_startAt + length)) || m_oneShotEnds.Count > 0;
			}
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			m_playing = m_audioClip != null;
			m_startAt = now + delay;
			m_pausedAt = -1f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) m_oneShotEnds.Add(now + clip.length);
		}

		public void Stop()
		{
			m_playing = false;
			m_pausedAt = -1f;
			m_oneShotEnds.Clear();
		}

		public void Pause()
		{
			if (m_pausedAt < 0f) m_pausedAt = now;
		}

		public void UnPause()
		{
			if (m_pausedAt < 0f) return;
			float paused = now - m_pausedAt;
			m_startAt += paused;
			for (int i = 0; i < m_oneShotEnds.Count; i++) m_oneShotEnds[i] += paused;
			m_pausedAt = -1f;
		}
	}
}

namespace UnityEngine.Audio
{
	public sealed class AudioMixerGroup : Object
	{
		internal string m_path;
	}

	public sealed class AudioMixer : Object
	{
		// Group paths such as "Master/Music"; a group is named by the last part of its path.
		[SerializeField] private string[] m_Groups = new string[0];
		[SerializeField] private string[] m_ExposedParameters = new string[0];
		private Dictionary<string, float> m_values;
		private List<AudioMixerGroup> m_groupObjects;

		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			if (m_groupObjects == null)
			{
				m_groupObjects = new List<AudioMixerGroup>();
				foreach (var path in m_Groups) m_groupObjects.Add(new AudioMixerGroup { name = path.Substring(path.LastIndexOf('/') + 1), m_path = path });
			}
			return m_groupObjects.FindAll(g => g.m_path == subPath || g.m_path.StartsWith(subPath + "/")).ToArray();
		}

		public bool SetFloat(string name, float value)
		{
			if (Array.IndexOf(m_ExposedParameters, name) < 0) return false;
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			// An exposed parameter reads 0 until SetFloat sets it. Unity gives the value held by
			// the mixer's snapshot.
			return values.TryGetValue(name, out value);
		}

		private Dictionary<string, float> values
		{
			get
			{
				if (m_values == null)
				{
					m_values = new Dictionary<string, float>();
					foreach (var p in m_ExposedParameters) m_values[p] = 0f;
				}
				return m_values;
			}
		}
	}
}
