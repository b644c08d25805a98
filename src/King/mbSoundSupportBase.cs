/*
 * Plays an optional sound effect when the object is enabled or disabled. It also exposes
 * string-taking methods that forward to the audio classes' SE, jingle and BGM calls. setDisable
 * silences only the enable sound, not the disable sound.
 */
using UnityEngine;
using TallaVio.AUSM;

namespace King
{
	public class mbSoundSupportBase : MonoBehaviour
	{
		[SerializeField]
		private eSeId m_onEnableSe = eSeId.None;
		[SerializeField]
		private eSeId m_onDisableSe = eSeId.None;

		private bool m_disableSe = false;

		void OnEnable()
		{
			// A None setting or a prior setDisable(true) skips the sound, for example when a panel
			// is activated without feedback.
			if (m_onEnableSe != eSeId.None && !m_disableSe)
			{
				cSe.PlayOneShot(m_onEnableSe);
			}
		}

		void OnDisable()
		{
			if (m_onDisableSe != eSeId.None)
			{
				cSe.PlayOneShot(m_onDisableSe);
			}
		}

		public void setDisable(bool disable)
		{
			m_disableSe = disable;
		}

		public void PlaySeOneShot(string idName)
		{
			// Enum.Parse is case-sensitive and throws ArgumentException when idName matches no
			// eSeId member; the jingle method parses the same way.
			eSeId se_id = (eSeId)System.Enum.Parse(typeof(eSeId), idName);
			cSe.PlayOneShot(se_id);
		}

		public void PlaySeLoop(string idName)
		{
			cSe.Play(idName, true);
		}

		public void StopSe(string idName)
		{
			cSe.Stop(idName);
		}

		public void PlayJingle(string idName)
		{
			eJingleId jingle_id = (eJingleId)System.Enum.Parse(typeof(eJingleId), idName);

			cJingle.Play(jingle_id);
		}

		public void PlayBgm(string idName)
		{
			// Plays the named BGM with the same 0.5 second value that the title scene passes.
			cBgm.Play(idName, 0.5f);
		}

		public void StopBgm()
		{
			cBgm.Stop();
		}
	}
}
