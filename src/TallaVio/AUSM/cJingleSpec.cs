/*
 * Serializable jingle entry that names its prefab under Ausm/Jingle in Resources.
 */
using System;

namespace TallaVio.AUSM
{
    [Serializable]
    public class cJingleSpec
    {
        public string prefab;
        public cJingleSpec(string prefab)
        {
            this.prefab = prefab;
        }
    }
}
