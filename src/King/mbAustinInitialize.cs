/*
 * At startup, registers a cAustinListner with the cAustin singleton, then waits until cAustin
 * reports it is initialized. On abort, the listener reboots cAustin and reloads the first scene in
 * the build. Its dialog coroutine ends at once, and its CDN URL and DLC version properties return
 * empty strings. Its connection hook does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace King {
	using TallaVio.AUSTIN;

	public class cAustinListner : aAustinListner
	{
		public override void abort()
		{
			cAustin austin = cAustin.getInstance();
			austin.reboot();
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		}

		public override IEnumerator showDialog(TallaVio.AUSTIN.Network.eDialogMode mode, System.Action<bool> retryCallback)
		{
			// Ends immediately without calling retryCallback.
			yield break;
		}

		public override System.String cdnUrl
		{
			get
			{
				return string.Empty;
			}
		}

		public override System.String dlcVersion
		{
			get
			{
				return string.Empty;
			}
		}

		public override void dlcServerConnecting(bool connect)
		{
		}
	}

	/// <summary>
	/// mbSceneController.Initialize waits on the same isInitialize flag that this Start sets up.
	/// </summary>
	public class mbAustinInitialize : MonoBehaviour {
		ParticleSystem dummyParticleSystem;
		ParticleSystemRenderer dummyParticleSystemRenderer;
		RuntimeAnimatorController dummyRuntimeAnimatorController;

		IEnumerator Start() {
			TallaVio.AUSTIN.cAustin austin = TallaVio.AUSTIN.cAustin.getInstance ();
			austin.setListner(new cAustinListner());
			yield return new WaitUntil (()=>austin.isInitialize);
		}
	}
}
