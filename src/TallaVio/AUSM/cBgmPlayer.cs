/*
 * Plays one background track as an optional intro source followed by a looping source, with a
 * small state machine for delayed starts, fade-ins and fade-outs. delayPlay and stop set the
 * state, and update advances it each frame with unscaled time, so fades continue while the time
 * scale is zero. Volume writes go through changeVolume, which scales the loop source's authored
 * volume by the fade level. The sources come from a prefab loaded through cSoundSource, and _stop
 * releases them by unloading that prefab.
 */
using UnityEngine;

namespace TallaVio.AUSM
{
    public class cBgmPlayer
    {
        private AudioSource m_audio0;   //イントロ
        private AudioSource m_audio1; //ループ
        private cBgmSpec m_spec;
        /// <summary>
        /// Authored volume of the loop source, which is the full level that fades scale.
        /// </summary>
        private float m_sourceVolume;

        private eStat m_stat;
        /// <summary>
        /// Current fade level from 0 to 1; the next two fields hold its target and its rate per
        /// second.
        /// </summary>
        private float m_fadeVolume;
        private float m_fadeDistVolume;
        private float m_fadeSpeedVolume;
        private float m_delay;
        /// <summary>
        /// While this is above zero, changeVolume keeps the loop source at volume 0.
        /// </summary>
        private float m_loopDelay;

        public cBgmPlayer()
        {
            m_audio0 = null;
            m_audio1 = null;
            m_spec = null;
            m_sourceVolume = 0f;
            m_fadeVolume = 0f;
        }
        public void delayPlay(cBgmSpec spec, float delay)
        {
            // When the same track is already active, it fades toward full over 0.5 s instead of
            // restarting, for example to cancel a fade-out. In NONE or DELAY_PLAY the code falls
            // through and starts the track again.
            if (m_spec == spec)
            {
                switch (m_stat)
                {
                    case eStat.FADEIN_PLAY:
                    case eStat.PLAY:
                    case eStat.FADEOUT_STOP:
                        playFade(0.5f);
                        return;
                }
            }
			else
			{
            	// A different track releases the current sources and prefab first.
            	_stop();
            	m_spec = spec;
			}

            
            if (delay > 0f)
            {
                m_delay = delay;
                m_stat = eStat.DELAY_PLAY;
            }
            else
            {
                playNow();
                _play();
            }
        }
        private void _play()
        {
            getAudio();
            if (m_audio0 != null)
            {
                m_audio1.loop = true;
                // The loop source is scheduled to start once the intro clip's length has elapsed.
                float delay = m_audio0.clip.length;
                m_audio1.PlayDelayed(delay);
                if (Application.targetFrameRate > 0)
                {
                    // The loop stays muted for three frames at the target rate, capped at 0.2 s:
                    // 60 fps gives 0.05 s, and no target rate gives 0.2 s.
                    m_loopDelay = Mathf.Min(0.2f, 3.0f * (1f / Application.targetFrameRate));
                }
                else
                {
                    m_loopDelay = 0.2f;
                }
                m_audio0.loop = false;
                m_audio0.Play();
                // Volume is applied again here because playNow applied it before the sources
                // existed.
                changeVolume();
            }
            else
            {
                // Without an intro, no volume is applied here, and the loop keeps its authored
                // volume until playNow's 1 s countdown ends.
                m_audio1.loop = true;
                m_audio1.Play();
            }
        }
        void playFade(float fadein)
        {
            if ( fadein > 0f )
            {
                // The fade starts from the current level, not from 0; the 0 only sets the rate,
                // which is 2 per second for 0.5 s.
                fadeStart(0f, 1f, fadein);
                m_stat = eStat.FADEIN_PLAY;
            }
            else
            {
                playNow();
            }
		}
        void playNow()
        {
			m_fadeVolume = 1f;
            m_stat = eStat.PLAY;
            m_loopDelay = 1f;
            changeVolume();
        }
        public void stop()
        {
			_stop();
        }
        public void stop(float fadeout)
        {
            if (fadeout > 0f)
            {
                fadeStart(1f, 0f, fadeout);
                m_stat = eStat.FADEOUT_STOP;
			}
			else
			{
				_stop();
			}
        }
		void _stop()
        {
            if (m_audio0 != null)
            {
                m_audio0.Stop();
            }
            if (m_audio1 != null)
            {
                m_audio1.Stop();
            }
			if( m_spec != null )
			{
            	cSoundSource.UnloadBgm(m_spec.prefab);
			}
            m_audio0 = null;
            m_audio1 = null;
            m_sourceVolume = 0f;
            m_stat = eStat.NONE;
            m_spec = null;
		}
        public void update()
        {
            switch (m_stat)
            {
                case eStat.FADEIN_PLAY:
                case eStat.FADEOUT_STOP:
                    {
                        // MoveTowards lands exactly on the target, so the equality test ends the
                        // fade: reaching 0 stops and unloads, and reaching 1 switches to PLAY.
                        float moveVolume = Time.unscaledDeltaTime * m_fadeSpeedVolume;
                        m_fadeVolume = Mathf.MoveTowards(m_fadeVolume, m_fadeDistVolume, moveVolume);
                        changeVolume();
                        if (m_fadeVolume == m_fadeDistVolume)
                        {
                            if (m_fadeVolume == 0)
                            {
                                _stop();
                            }
                            else if (m_fadeVolume == 1)
                            {
                                m_stat = eStat.PLAY;
                            }
                        }
                    }
                    break;

                case eStat.DELAY_PLAY:
                    // Playback begins on the first frame the countdown drops below zero.
                    m_delay -= Time.unscaledDeltaTime;
                    if (m_delay < 0f)
                    {
                        playNow();
                        _play();
                    }
                    break;

                case eStat.PLAY:
                    if (m_loopDelay > 0f)
                    {
                        m_loopDelay -= Time.unscaledDeltaTime;
                        if (m_loopDelay <= 0f)
                        {
                            // Volume is applied once when the countdown ends, giving the loop
                            // source its volume.
                            changeVolume();
                        }
                    }
                    break;

            }
        }
        void fadeStart(float startVolume, float distVolume, float span_sec)
        {
            m_fadeDistVolume = distVolume;
            if (span_sec > 0f)
            {
                // Example: a fade from 1 to 0 over 0.5 s gives 2 per second. A non-positive span
                // uses 1000, which finishes within a frame at normal frame rates.
                m_fadeSpeedVolume = Mathf.Abs(distVolume - startVolume) / span_sec;
            }
            else
            {
                m_fadeSpeedVolume = 1000f;
            }
        }
        public void changeVolume()
        {
            float vol = m_sourceVolume * m_fadeVolume;
            if (m_audio0 != null)
            {
                m_audio0.volume = vol;
            }
            if (m_audio1 != null)
            {
                m_audio1.volume = (m_loopDelay > 0)? 0f : vol;
            }
        }

        public bool isPlaying
        {
            get
            {
                // A DELAY_PLAY wait has no sources yet, so it counts as not playing; isAvail
                // includes that case.
                return (m_audio0 != null && m_audio0.isPlaying) || (m_audio1 != null && m_audio1.isPlaying);
            }
        }
        public bool isAvail
        {
            get
            {
                return isPlaying || m_stat == eStat.DELAY_PLAY;
            }
        }
        public cBgmSpec spec
        {
            get { return m_spec; }
        }

        private void getAudio()
        {
            mbAudioList ml = cSoundSource.LoadBgm(m_spec.prefab);
            AudioSource audio = null;
            audio = ml.GetAudioSource("intro");
            if (audio != null)
            {
                m_audio0 = audio;
            }
            audio = ml.GetAudioSource("loop");
            if (audio != null)
            {
                m_audio1 = audio;
                m_sourceVolume = m_audio1.volume;
            }

            // Only the loop source is required; the intro may be absent.
            cSys.AssertFormat(m_audio1 != null, "loop AudioSource missing!!:{0}", m_spec.prefab);
        }

        private enum eStat
        {
            NONE,
            DELAY_PLAY,
            FADEIN_PLAY,
            PLAY,
            FADEOUT_STOP,
        }
    }
}
