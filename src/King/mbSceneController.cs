/*
 * Base class for scene controllers that runs a fixed coroutine sequence from Start. It waits for
 * mbGameManager's isInit and cAustin's isInitialize, then caches the manager. Next it runs the
 * subclass's Load, clears isWaitExec and runs Exec. Finally it loads the scene named through
 * SetNextScene. FadeIn and FadeOut run 0.5-second fades through the manager's FadeManager and hold
 * their end flags false while running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TallaVio.AUSTIN;

namespace King
{
	public abstract class mbSceneController : MonoBehaviour
	{
		/// <summary>
		/// Stays null until Initialize finishes, so GameManager and GetLocalizeText cannot be used
		/// in Awake or at the start of Load's callers.
		/// </summary>
		private mbGameManager m_GameManager;

		/// <summary>
		/// True from Start until Load has finished, which lets subclass Update methods skip frames
		/// where their UI may not exist yet.
		/// </summary>
		public bool isWaitExec { get { return m_isWaitExec; } }

		public mbGameManager GameManager
		{
			get
			{
				return m_GameManager;
			}
		}

		public bool IsFadeOutEnd
		{
			get
			{
				return m_FadeOutEnd;
			}
		}

		public bool IsFadeInEnd
		{
			get
			{
				return m_FadeInEnd;
			}
		}

		public abstract IEnumerator Load();

		public abstract IEnumerator Exec();

		private bool m_isWaitExec = true;

		private string m_NextScene = string.Empty;

		private bool m_FadeInEnd = true;
		private bool m_FadeOutEnd = true;

		#region MonoBehaviour

		void Start()
		{
			m_isWaitExec = true;

			StartCoroutine(Execute());
		}

		#endregion MonoBehaviour

		/// <summary>
		/// 初期化
		/// </summary>
		/// <returns></returns>
		private IEnumerator Initialize()
		{
			while(!mbGameManager.getInstance().isInit){
				yield return null;
			}

			// Initialize austin
			cAustin austin = TallaVio.AUSTIN.cAustin.getInstance();
			yield return new WaitUntil(() => austin.isInitialize);
			m_GameManager = mbGameManager.getInstance();
		}

		/// <summary>
		/// 実行
		/// </summary>
		/// <returns></returns>
		private IEnumerator Execute()
		{
			yield return StartCoroutine(Initialize());

			yield return StartCoroutine(Load());

			m_isWaitExec = false;

			yield return StartCoroutine(Exec());

			// Runs only after Exec completes, so SetNextScene must be called during Exec.
			SceneManager.LoadScene(m_NextScene);
		}

		public IEnumerator FadeIn()
		{
			// The flag is false for the whole fade, so other code can poll IsFadeInEnd while
			// CallFadeIn runs without being awaited.
			m_FadeInEnd = false;
			yield return GameManager.FadeManager.PlayFadeIn(0.5f);
			m_FadeInEnd = true;
		}

		public void CallFadeIn()
		{
			StartCoroutine(FadeIn());
		}

		public IEnumerator FadeOut()
		{
			m_FadeOutEnd = false;
			yield return GameManager.FadeManager.PlayFadeOut(0.5f);
			m_FadeOutEnd = true;
		}

		public void CallFadeOut()
		{
			StartCoroutine(FadeOut());
		}

		public void SetNextScene(string scene_name)
		{
			m_NextScene = scene_name;
		}

		public string GetLocalizeText(string key)
		{
			return m_GameManager.ParamManager.GetLocalizeText(key);
		}
		
	}
}
