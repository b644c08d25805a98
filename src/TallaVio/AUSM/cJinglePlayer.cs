/*
 * Holds one jingle's AudioSource and plays it once without looping. Calling play with the same
 * spec restarts the cached source from the beginning. A different spec stops the old source and
 * loads the new prefab through cSoundSource.
 */
using UnityEngine;

namespace TallaVio.AUSM
{
    public class cJinglePlayer
    {
        private cJingleSpec m_spec;
        private AudioSource m_audio;

        public cJinglePlayer()
        {
            m_spec = null;
            m_audio = null;
        }

        public void play(cJingleSpec spec)
        {
            if (m_spec != spec)
            {
                _stop();
                m_spec = spec;
                mbAudioList ml = cSoundSource.LoadJingle(spec.prefab);
                // Only the first source of the jingle prefab is used.
                m_audio = ml.audioList[0];
            }
            if (m_audio != null)
            {
                m_audio.loop = false;
                m_audio.Play();
            }
        }

        public void stop()
        {
            _stop();
        }

        private void _stop()
        {
            if (m_audio != null)
            {
                m_audio.Stop();
            }
            // The prefab instance stays loaded in cSoundSource, and a later load of the same name
            // reuses it.
            m_audio = null;
            m_spec = null;
        }
        public void update()
        {
        }

        public bool isPlaying
        {
            get
            {
                return (m_audio != null && m_audio.isPlaying);
            }
        }
    }
}
