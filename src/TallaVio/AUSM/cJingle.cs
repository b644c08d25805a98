/*
 * Plays short one-off jingles through a single cJinglePlayer, so a new jingle replaces whatever
 * jingle is sounding. Init must run before the other calls: it creates the player and loads the
 * spec list from the JingleSpec resource. Ids map to that list one below their value, and unknown
 * or out-of-range ids are ignored.
 */
using UnityEngine;

namespace TallaVio.AUSM
{
    public static class cJingle
    {
        static cJinglePlayer s_player = null;
        static cJingleSpec[] s_jingleSpec;
        static cJingleSpec s_specToPlay;

        static public void Init()
        {

            s_player = new cJinglePlayer();

            soJingleSpec soSpec = Resources.Load<soJingleSpec>("Ausm/JingleSpec");
            // cSys.Assert does nothing unless a handler is assigned, so a missing asset fails on
            // the next line.
            cSys.Assert(soSpec != null);
            s_jingleSpec = soSpec.spec;
        }
        static public void Play(string jingleIdName)
        {
            eJingleId jingleId = cSys.EnumParse(jingleIdName, eJingleId.None);
            Play(jingleId);
        }
        static public void Play(eJingleId jingleId)
        {
            cJingleSpec spec = getSpec(jingleId);
            if (spec == null)
            {
                return;
            }

            s_specToPlay = null;
            _play(spec);
        }
        static public void _play(cJingleSpec spec)
        {
            s_player.play(spec);
        }
        static public void Stop()
        {
            s_player.stop();
        }
        static public bool isPlaying
        {
            get
            {
                return s_player.isPlaying;
            }
        }
        static public void Update()
        {
            s_player.update();
        }

        static cJingleSpec getSpec(eJingleId jingleId)
        {
            int idx = (int)jingleId - 1;
            if (idx >= 0 && idx < s_jingleSpec.Length)
            {
                return s_jingleSpec[idx];
            }
            return null;
        }
    }
}
