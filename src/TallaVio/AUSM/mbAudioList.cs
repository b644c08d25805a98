/*
 * Lists a prefab's audio sources in three parallel arrays: nameList[i] names audioList[i], and
 * outputList[i] names the mixer group it should play through. Name lookups use the index of the
 * first matching name. A name that is absent, or an index past the end of the array, gives null.
 */
using System;
using UnityEngine;

namespace TallaVio.AUSM
{
    public class mbAudioList : MonoBehaviour
    {
        [SerializeField]
        public string[] nameList;

        [SerializeField]
        public AudioSource[] audioList;

        [SerializeField]
        public string[] outputList;

        public AudioSource Find(string name)
        {
            int idx = Array.IndexOf(nameList, name);
            if (idx >= 0 && idx < audioList.Length)
            {
                return audioList[idx];
            }
            return null;
        }

        public string FindOutput(string name)
        {
            int idx = Array.IndexOf(nameList, name);
            if (idx >= 0 && idx < outputList.Length)
            {
                return outputList[idx];
            }
            return null;
        }

        public AudioSource GetAudioSource(int idx)
        {
            AudioSource src = null;
            if (idx >= 0 && idx < audioList.Length)
            {
                src = audioList[idx];
                // Routing is applied on first fetch only when the source has no mixer group. A
                // group already set, even one set in the prefab, is kept, and an unknown group
                // name sets null.
                if (src != null && src.outputAudioMixerGroup == null)
                {
                    if (idx < outputList.Length)
                    {
                        string output = outputList[idx];
                        src.outputAudioMixerGroup = cSound.GetMixerGroup(output);
                    }
                }
            }
            return src;
        }
        public AudioSource GetAudioSource(string name)
        {
            int idx = Array.IndexOf(nameList, name);
            return GetAudioSource(idx);
        }
    }
}
