/*
 * Serializable BGM entry that names its prefab under Ausm/Bgm in Resources.
 */
using System;

namespace TallaVio.AUSM
{
    [Serializable]
    public class cBgmSpec
    {
        public string prefab;
		public cBgmSpec(string prefab)
		{
			this.prefab = prefab;
		}
    }
}
