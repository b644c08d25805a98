/*
 * Entry point for the audio system. Init stores the mixer and indexes its groups by name, then
 * initialises the source cache before the BGM, jingle and SE modules, which load through it.
 * Update forwards the per-frame tick to those modules once Init has run. The volume properties
 * convert between linear 0..1 values and decibels on exposed mixer parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace TallaVio.AUSM
{
	public static class cSound
	{
		private static Dictionary<string, AudioMixerGroup> s_groups;

		private const string MASTER_VOLUME = "MasterVolume";
		private const string MUSIC_VOLUME = "MusicVolume";
		private const string SE_VOLUME = "SeVolume";
		
		private static AudioMixer s_mixer = null;
        private static bool s_isInit = false;

		public static void Init(AudioMixer mixer)
		{
			s_mixer = mixer;
			s_groups = makeMixerGroupDic(mixer);
			cSoundSource.Init();
            cBgm.Init();
            cJingle.Init();
            cSe.Init();
            s_isInit = true;
		}
        public static void Update()
        {
            if (s_isInit)
            {
                cBgm.Update();
                cJingle.Update();
                cSe.Update();
            }
        }

		public static float masterVolume
		{
			get
			{
				return getVolume(MASTER_VOLUME);
			}
			set
			{
				setVolume(MASTER_VOLUME, value);
			}
		}
		public static float musicVolume
		{
			get
			{
				return getVolume(MUSIC_VOLUME);
			}
			set
			{
				setVolume(MUSIC_VOLUME, value);
			}
		}
		public static float seVolume
		{
			get
			{
				return getVolume(SE_VOLUME);
			}
			set
			{
				setVolume(SE_VOLUME, value);
			}
		}

		//	0.0 - 1.0
		public static void setVolume(string name, float volume)
		{
			if (s_mixer != null)
			{
				// Example: 0.5 gives about -6.02 dB and 1 gives 0 dB. The lower clamp of 0.0001
				// maps to -80 dB and avoids taking the log of zero.
				volume = Mathf.Clamp(volume, 0.0001f, 1.0f);
				float db = 20.0f * Mathf.Log10(volume);
				db = Mathf.Clamp(db, -80.0f, 0.0f);
                s_mixer.SetFloat(name, db);
			}
		}
		public static float getVolume(string name)
		{
			float db = 0;
			// GetFloat fails for a parameter that is not exposed; that case, like a missing mixer,
			// reads as 1.
			if (s_mixer != null && s_mixer.GetFloat(name, out db))
			{
				return Mathf.Pow(10f, (db / 20f));
			}
			return 1.0f;
		}
		public static void StopAll()
		{
			List<AudioSource> sources = cSoundSource.GetAllSource();
			foreach (AudioSource audio in sources)
			{
				audio.Stop();
			}
		}
		public static AudioMixerGroup GetMixerGroup(string name)
		{
			AudioMixerGroup group;
			if (s_groups != null && s_groups.TryGetValue(name, out group))
			{
				return group;
			}
			return null;
		}

		private static Dictionary<string, AudioMixerGroup> makeMixerGroupDic(AudioMixer mixer)
		{
			// Dictionary.Add throws if two matching groups share a name.
			AudioMixerGroup[] groups = mixer.FindMatchingGroups("Master");

			Dictionary<string, AudioMixerGroup> dic = new Dictionary<string, AudioMixerGroup>();
			foreach (AudioMixerGroup g in groups)
			{
				dic.Add(g.name, g);
			}
			return dic;
		}
	}
}
