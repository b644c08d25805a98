/*
 * Time-slices long coroutine loops. A loop checks isYieldReturn, which becomes true at most once
 * per span of real seconds and restarts the clock each time it does. globalSlicer uses half a
 * second.
 */
using UnityEngine;

namespace TallaVio.AUSTIN.Utility
{
	public class cYieldSlicer
	{
		public static cYieldSlicer globalSlicer = new cYieldSlicer( 0.5f );

		float m_oldtime;
		float m_span;


		public cYieldSlicer( float span )
		{
			m_oldtime = Time.realtimeSinceStartup;
			m_span = span;
		}

		public void sync()
		{
			m_oldtime = Time.realtimeSinceStartup;
		}

		public bool isYieldReturn
		{
			get {
				float nowtime = Time.realtimeSinceStartup;
				// With span 0.5, old 10.0 and now 10.6, this returns true and old becomes 10.6.
				// Real time is used, so the time scale has no effect.
				if( nowtime - m_oldtime > m_span ) {
					TallaVio.AUSTIN.Development.cDebug.LogInfo("System", "yield slice");
					m_oldtime = nowtime;
					return true;
				}
				return false;
			}
		}
	}
}
