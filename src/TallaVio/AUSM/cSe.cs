/*
 * Plays sound effects addressed either by an eSeId value or by a prefab name and source name,
 * allowing at most one start per effect per frame. Init loads the spec list from the SeSpec
 * resource. Update must run once per frame because it clears the record of effects started since
 * the last call. Sources are resolved through cSoundSource.LoadSe, which instantiates a prefab on
 * first use, while StopAll and Pause touch only prefabs that are already loaded.
 */
using System.Collections.Generic;

using UnityEngine;

namespace TallaVio.AUSM
{
    public static class cSe
    {
        const string SE_ = "se_";

        /// <summary>
        /// An eSeId value encodes a spec slot and a source slot: value / 100 - 1 picks the spec,
        /// and value % 100 - 1 picks the source within its prefab.
        /// </summary>
        public const int SECT_SIZE = 100;
        /// <summary>
        /// Ids started since the last Update; playOneShotInFrame and playInFrame skip any id
        /// already listed here.
        /// </summary>
        private static List<eSeId> s_playInFrame = null;
        /// <summary>
        /// Sources paused by Pause, which UnPause resumes and clears.
        /// </summary>
        private static List<AudioSource> s_pauseList;

	   	private static cSeSpec[] s_seSpec;

        public static void Init()
        {
            s_playInFrame = new List<eSeId>();
            s_pauseList = new List<AudioSource>();

            soSeSpec soSpec = Resources.Load<soSeSpec>("Ausm/SeSpec");
			s_seSpec = soSpec.spec;
        }
        public static void Update()
        {
            s_playInFrame.Clear();
        }
        public static void PlayOneShot(eSeId seId)
        {
            AudioSource se = GetAudioSource(seId);
            if (se != null)
            {
                playOneShotInFrame(seId, se);
            }
        }
        public static void PlayOneShot(string seIdStr)
        {
            eSeId seId = cSys.EnumParse(seIdStr, eSeId.None);
            PlayOneShot(seId);
        }
        public static void PlayOneShot(string prefabName, string seName)
        {
            AudioSource se = GetAudioSource(prefabName, seName);
            if (se != null)
            {
                // The id serves only the per-frame check. A name pair with no matching enum gives
                // None, which is never recorded, so that effect plays on every call.
                eSeId seId = getSeId(prefabName, seName);
                playOneShotInFrame(seId, se);
            }
        }

        public static AudioSource Play(eSeId seId, bool loop = false)
        {
            AudioSource se = GetAudioSource(seId);
            if (se != null)
            {
                playInFrame(seId, se, loop);
            }
            // The source is returned even when the per-frame check skipped the start.
            return se;
        }
        public static AudioSource Play(string seIdStr, bool loop = false)
        {
            eSeId seId = cSys.EnumParse(seIdStr, eSeId.None);
            return Play(seId, loop);
        }
        public static AudioSource Play(string prefabName, string seName, bool loop = false)
        {
            AudioSource se = GetAudioSource(prefabName, seName);
            if (se != null)
            {
                eSeId seId = getSeId(prefabName, seName);
                playInFrame(seId, se, loop);
            }
            return se;
        }
        public static void Stop(eSeId seId)
        {
            // GetAudioSource loads the prefab if needed, so stopping an effect that was never
            // played still instantiates it.
            AudioSource se = GetAudioSource(seId);
            if (se != null)
            {
                se.Stop();
            }
        }
        public static void Stop(string seIdStr)
        {
            eSeId seId = cSys.EnumParse(seIdStr, eSeId.None);
            Stop(seId);
        }
        public static void Stop(string prefabName, string seName)
        {
            AudioSource se = GetAudioSource(prefabName, seName);
            if (se != null)
            {
                se.Stop();
            }
        }
        public static void StopAll()
        {
            foreach (cSeSpec spec in s_seSpec)
            {
                mbAudioList ml = cSoundSource.GetSe(spec.prefab);
                if (ml != null)
                {
                    foreach (AudioSource audio in ml.audioList)
                    {
                        if (audio.isPlaying)
                        {
                            audio.Stop();
                        }
                    }
                }
            }
        }
        public static void Pause()
        {
            // Resuming and clearing the previous list first keeps repeated Pause calls from adding
            // the same sources twice.
            UnPause();
            foreach (cSeSpec spec in s_seSpec)
            {
                mbAudioList ml = cSoundSource.GetSe(spec.prefab);
                if (ml != null)
                {
                    foreach (AudioSource audio in ml.audioList)
                    {
                        // Every source is recorded, including ones that were not playing.
                        s_pauseList.Add(audio);
                        audio.Pause();
                    }
                }
            }
        }
        public static void UnPause()
        {
            foreach (AudioSource audio in s_pauseList)
            {
                audio.UnPause();
            }
            s_pauseList.Clear();
        }
        public static AudioSource GetAudioSource(eSeId seId)
        {
            if (s_seSpec == null)
            {
                return null;
            }
            // Example: 203 gives prefabId 1 and seIndex 2, the third source of the second spec's
            // prefab. Values below 101, or ending in 00, give a negative index and return null.
            int prefabId = (int)seId / SECT_SIZE - 1;
            int seIndex = (int)seId % SECT_SIZE - 1;
            if (prefabId >= 0 && prefabId < s_seSpec.Length && seIndex >= 0)
            {
                string prefabName = s_seSpec[prefabId].prefab;
                mbAudioList ml = cSoundSource.LoadSe(prefabName);
                if ( seIndex < ml.audioList.Length )
                {
                    return ml.GetAudioSource(seIndex);
                }
            }
            return null;
        }
        public static AudioSource GetAudioSource(string prefabName, string seName)
        {
            // Both names get the "se_" prefix if it is missing, so prefab "battle" and source
            // "hit" look up source "se_hit" in the prefab loaded from Ausm/Se/se_battle.
            correctName(ref prefabName);
            correctName(ref seName);
            mbAudioList ml = cSoundSource.LoadSe(prefabName);
            
            if (ml != null)
            {
                return ml.GetAudioSource(seName);
            }
            return null;
        }

        public static bool IsPlayInFrame(eSeId seId)
        {
            return s_playInFrame.Contains(seId);
        }
        public static bool IsPlayInFrame(string prefabName, string seName)
        {
            eSeId seId = getSeId(prefabName, seName);
            if( seId == eSeId.None )
            {
                return false;
            }
            return s_playInFrame.Contains(seId);
        }
        public static void AddPlayInFrame(eSeId seId)
        {
            if (seId != eSeId.None)
            {
				if( !s_playInFrame.Contains(seId) )
				{
                	s_playInFrame.Add(seId);
				}
            }
        }
        public static void AddPlayInFrame(string prefabName, string seName)
        {
            eSeId seId = getSeId(prefabName, seName);
            AddPlayInFrame(seId);
        }

        private static void playOneShotInFrame(eSeId seId, AudioSource audio)
        {
            if (!IsPlayInFrame(seId))
            {
                audio.PlayOneShot(audio.clip);
                AddPlayInFrame(seId);
            }
        }
        private static void playInFrame(eSeId seId, AudioSource audio, bool loop)
        {
            if (!IsPlayInFrame(seId))
            {
                audio.loop = loop;
                audio.Play();
                AddPlayInFrame(seId);
            }
        }
        private static eSeId getSeId(string prefabName, string seName)
        {
            correctName(ref prefabName);
            for (int prefabId = 0; prefabId < s_seSpec.Length; prefabId++)
            {
                // Spec prefab entries are compared with the prefixed name, so only entries that
                // start with "se_" can match.
                if (s_seSpec[prefabId].prefab == prefabName)
                {
                    // A leading "se_" is stripped and the spec's label is joined on: label
                    // "Battle" with "se_hit" or "hit" gives "Battle_hit".
                    if (seName.IndexOf(SE_) == 0)
                    {
                        seName = seName.Substring(3);
                    }
                    string name = string.Format("{0}_{1}", s_seSpec[prefabId].label, seName);

                    // Names with no eSeId member go to cSys.LogException and yield None.
                    return cSys.EnumParse(name, eSeId.None);
                }
            }
            return eSeId.None;
        }

        private static void correctName(ref string name)
        {
            // The prefix counts only at the start of the name, so "my_se_x" becomes "se_my_se_x".
            if (name.IndexOf(SE_) != 0)
            {
                name = SE_ + name;
            }
        }

    }
}
