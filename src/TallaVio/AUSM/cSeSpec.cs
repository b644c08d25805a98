/*
 * Serializable SE entry: label prefixes eSeId names, and prefab names the Ausm/Se prefab.
 */
using System;

namespace TallaVio.AUSM
{
	[Serializable]
	public class cSeSpec
	{
		public string label;
		public string prefab;
		public cSeSpec(string label, string prefab)
		{
			this.label = label;
			this.prefab = prefab;
		}
	}
}
