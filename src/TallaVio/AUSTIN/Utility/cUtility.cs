
/*
 * Holds small shared helpers. profileBlock just runs its callback. unloadUnusedAssets frees unused
 * assets and managed memory under a critical section.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System;
using System.Collections;

using TallaVio.AUSTIN.Development;

namespace TallaVio.AUSTIN.Utility
{
	public static class cUtility
	{
		public static void profileBlock( string label, Action callback )
		{
			callback();
		}

		public static IEnumerator unloadUnusedAssets()
		{
			// Waits until no other eCriticalSection section is held. A second unload may still run
			// alongside this one.
			yield return cCriticalSectionManager.lockSection( eCriticalSection.UnloadUnusedAssets );

			yield return Resources.UnloadUnusedAssets();
			
			// Collects, lets finalizers run, then collects again, so objects released by
			// finalizers are reclaimed too.
			System.GC.Collect ();
			System.GC.WaitForPendingFinalizers ();
			System.GC.Collect ();

			cCriticalSectionManager.unlockSection( eCriticalSection.UnloadUnusedAssets );
		}
	}
}
