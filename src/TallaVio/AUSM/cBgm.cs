/*
 * Plays background music with two cBgmPlayer instances, so one track can fade out while the next
 * waits to start. Init must run before any other call: it builds both players and loads the spec
 * list from the BgmSpec resource. Update must then run each frame to advance fades and delayed
 * starts. Stop and isPlaying act on the player that Play chose last.
 */
using UnityEngine;

namespace TallaVio.AUSM
{
    public class cBgm
    {
        private const float FADEIN_SPAN = 0.5f;
        private const float FADEOUT_SPAN = 0.5f;
        private const int PLAYER_SIZE = 2;

        static int s_playerIndex;
        static cBgmSpec s_specToPlay;

        static cBgmPlayer[] s_player = null;
        static float s_spanToPlay;

        static cBgmSpec[] s_bgmSpec;

        static public void Init()
        {
            s_player = new cBgmPlayer[PLAYER_SIZE];
            s_player[0] = new cBgmPlayer();
            s_player[1] = new cBgmPlayer();

            s_playerIndex = 0;
            s_specToPlay = null;

            soBgmSpec soSpec = Resources.Load<soBgmSpec>("Ausm/BgmSpec");
            s_bgmSpec = soSpec.spec;
        }
        static public void Play(string bgmIdName, float fadeSpan = FADEIN_SPAN)
        {
            eBgmId bgmId = cSys.EnumParse(bgmIdName, eBgmId.None);
            Play(bgmId, fadeSpan);
        }
        static public void Play(eBgmId bgmId, float fadeSpan = FADEIN_SPAN)
        {
            cBgmSpec spec = getSpec(bgmId);
            if (spec == null)
            {
                return;
            }
            s_specToPlay = null;
            _play(spec, fadeSpan);
        }
        static private void _play(cBgmSpec spec, float fadeSpan)
        {
            // Take the idle player unless one already holds this spec, so replaying a track keeps
            // its position. Example: with A on player 0, Play(B) picks player 1, and Play(A)
            // during that fade-out picks player 0 and fades A back up.
            s_playerIndex = revPlayerIndex();
            if (s_player[0].spec == spec)
            {
                s_playerIndex = 0;
            }
            if (s_player[1].spec == spec)
            {
                s_playerIndex = 1;
            }
            cBgmPlayer cur = s_player[s_playerIndex];
            cBgmPlayer rev = s_player[revPlayerIndex()];

            // If the old track is still audible, it fades out over fadeSpan and the new one starts
            // when that span ends. Otherwise the old player stops at once and the new track starts
            // now.
            if (rev.isPlaying)
            {
                rev.stop(fadeSpan);
                cur.delayPlay(spec, fadeSpan);
            }
            else
            {
                rev.stop();
                cur.delayPlay(spec, 0f);
            }
        }
        static private int revPlayerIndex()
        {
            int ret;
            if (s_playerIndex == 0)
            {
                ret = 1;
            }
            else
            {
                ret = 0;
            }
            return ret;
        }
        static public void Stop()
        {
            if (s_player == null)
            {
                return;
            }
            cBgmPlayer cur = s_player[s_playerIndex];
            cur.stop();
        }
        static public void Stop(float fadeSpan)
        {
            cBgmPlayer cur = s_player[s_playerIndex];
            cur.stop(fadeSpan);
        }
        static public bool isPlaying
        {
            get
            {
                cBgmPlayer cur = s_player[s_playerIndex];
                return cur.isPlaying;
            }
        }
        static public void Update()
        {
            s_player[0].update();
            s_player[1].update();
        }

        static cBgmSpec getSpec(eBgmId bgmId)
        {
            // Id 1 maps to the first entry, and ids below 1 or past the end of the list give null.
            int idx = (int)bgmId - 1;
            if (idx >= 0 && idx < s_bgmSpec.Length)
            {
                return s_bgmSpec[idx];
            }
            return null;
        }

    }
}
