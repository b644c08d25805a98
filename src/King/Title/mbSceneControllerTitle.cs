/*
 * Runs the title scene on top of mbSceneController's Initialize, Load, Exec sequence. Load pulls
 * the title panel and two shared dialogs out of asset bundles, parents them under m_UICanvas and
 * keeps them hidden until Exec shows the title. Exec then fades, starts a top banner ad and the
 * BGM, and polls each frame. Update turns the panel's next-scene press into m_isExecFinish, which
 * makes Exec run difficulty selection and name Home as the next scene. Exec ends by hiding the
 * banner and fading, after which the base class loads that scene.
 */
using System.Collections;
using UnityEngine;
using TallaVio.AUSM;
using TallaVio.AUSTIN.AssetBundle;
using King.Common;
using GoogleMobileAds.Api;

namespace King.Title
{
	public class mbSceneControllerTitle : mbSceneController
	{
		private const string PREFAB_PATH_UITITLE = "PrefabAssets/Title/";
		private const string PREFAB_PATH_UICOMMON = "PrefabAssets/Common/";
		private const string HOME_SCENE_NAME = "Home";

		public Canvas m_UICanvas;

		private mbUITitle m_UITitle;

		private mbUICommonScrollTextDlg m_UITextWindow;

		private mbUICommonConfirmDlg m_UICommonConfirmDlg;

		private mbUICommonDebugDlg m_UICommonDebugDlg;

		/// <summary>
		/// Set only by Update and read by Exec's polling loop; Exec clears it before the loop so a
		/// press made earlier is not counted.
		/// </summary>
		private bool m_isExecFinish = false;

		#region MonoBehaviour

		void Update()
		{
			// 初期化またはローディングが終わってなければ実行しない
			if (isWaitExec)
			{
				return;
			}

			// タイトルボタン
			if ((m_UITitle != null) && (m_UITitle.PressNextSceneBtn))
			{
				m_isExecFinish = true;
			}
		}

		#endregion MonoBehaviour

		public override IEnumerator Load()
		{
			cAssetBundleManager abm = GameManager.Austin.assetBundleManager;

			cAssetBundle ab;

			// Load prefab from assetBundle
			ab = abm.loadDirectory(PREFAB_PATH_UITITLE,new string[]{
				"UITitle"
			});
			yield return ab;

			GameObject obj = Instantiate(ab.getObjectFromName("UITitle")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UITitle = obj.GetComponent<mbUITitle>();
			// Kept hidden until Exec has applied the saved difficulty state to the panel.
			m_UITitle.gameObject.SetActive(false);

			ab = abm.loadDirectory(PREFAB_PATH_UICOMMON, new string[]{
				"UICommonConfirmDlg",
				"UICommonScrollTextDlg"
			});
			yield return ab;

			obj = Instantiate(ab.getObjectFromName("UICommonConfirmDlg")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UICommonConfirmDlg = obj.GetComponent<mbUICommonConfirmDlg>();
			m_UICommonConfirmDlg.gameObject.SetActive(false);

			obj = Instantiate(ab.getObjectFromName("UICommonScrollTextDlg")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UITextWindow = obj.GetComponent<mbUICommonScrollTextDlg>();
			m_UITextWindow.gameObject.SetActive(false);
		}

		public override IEnumerator Exec()
		{
			var pm = mbGameManager.getInstance().ParamManager;

			m_UITitle.SetDiffBtn(pm.Player.IsOpenDiff);
			m_UITitle.SetTitleDiff(pm.Player.StageDiff);

			m_isExecFinish = false;
			m_UITitle.gameObject.SetActive(true);

			// FadeOut is called once the title is visible and FadeIn just before leaving, so in
			// this scene FadeOut reveals the screen and FadeIn covers it.
			yield return FadeOut();

			GameManager.ads.showBanner(AdSize.SmartBanner, AdPosition.Top);
			cBgm.Play(eBgmId.Throne, 0.5f);
			while (true)
			{
				// リセットボタンか
				if (m_UITitle.isPressDataResetBtn)
				{
				}
				// デバッグボタンか
				else if (m_UITitle.isPressDebugBtn)
				{
				}
				// 通常遷移か
				else if (m_isExecFinish)
				{
					// ExecDiff always sets Home as the next scene, and break then leaves the loop
					// so the base class can load it.
					yield return ExecDiff();
					break;
				}

				yield return null;
			}
			GameManager.ads.hideBanner();
			yield return FadeIn();
		}

		/// <summary>
		/// 難易度選択
		/// </summary>
		/// <returns></returns>
		private IEnumerator ExecDiff()
		{
			// StageDiff 0 means no difficulty has been stored yet; any other value skips the
			// picker and goes straight to Home.
			if (GameManager.ParamManager.Player.StageDiff == 0)
			{
				m_UITitle.m_TitleObj.SetActive(false);
				m_UITitle.m_DiffParentObj.SetActive(true);

				mbUICommonDirection dir = m_UITitle.m_DiffParentObj.GetComponent<mbUICommonDirection>();
				dir.startDirection(true, false, true);
				
				if (GameManager.ParamManager.Player.IsNewDiff)
				{
					// Passes false rather than the true used for the Easy, Normal and Hard
					// choices, and no answer is read afterward.
					yield return m_UICommonConfirmDlg.Exec(false, GetLocalizeText("TitleNewDiffConfirmText"));
				}
				// Pressing Easy, confirming and choosing Yes sets StageDiff to 1 and ends the
				// loop; choosing No leaves it at 0 and the picker keeps waiting.
				while (GameManager.ParamManager.Player.StageDiff == 0)
				{
					if (m_UITitle != null && m_UITitle.isPressEasyBtn)
					{
						// The flag is cleared before the dialog opens, so one press opens one
						// confirmation.
						m_UITitle.isPressEasyBtn = false;
						yield return m_UICommonConfirmDlg.Exec(true, GetLocalizeText("TitleDiffConfirmEasyText"));
						if (m_UICommonConfirmDlg.isSelectYes)
						{
							GameManager.ParamManager.Player.StageDiff = 1;
						}
					}
					else if (m_UITitle != null && m_UITitle.isPressNormalBtn)
					{
						m_UITitle.isPressNormalBtn = false;
						yield return m_UICommonConfirmDlg.Exec(true, GetLocalizeText("TitleDiffConfirmNormalText"));
						if (m_UICommonConfirmDlg.isSelectYes)
						{
							GameManager.ParamManager.Player.StageDiff = 2;
						}
					}
					else if (m_UITitle != null && m_UITitle.isPressHardBtn)
					{
						m_UITitle.isPressHardBtn = false;
						yield return m_UICommonConfirmDlg.Exec(true, GetLocalizeText("TitleDiffConfirmHardText"));
						if (m_UICommonConfirmDlg.isSelectYes)
						{
							GameManager.ParamManager.Player.StageDiff = 3;
						}
					}

					yield return null;
				}
				dir.startDirection(false, true, true);
			}
			SetNextScene(HOME_SCENE_NAME);

			// Restores the title and difficulty panel visibility that the picker changed.
			m_UITitle.m_TitleObj.SetActive(true);
			m_UITitle.m_DiffParentObj.SetActive(false);
		}

		/// <summary>
		/// リセット
		/// </summary>
		/// <returns></returns>
		private IEnumerator ExecResetAll()
		{
			// The press is consumed first, so the next frame does not open a second dialog.
			m_UITitle.isPressDataResetBtn = false;

			yield return m_UICommonConfirmDlg.Exec(true, GetLocalizeText("TitleAllResetConfirmText"));
			if (m_UICommonConfirmDlg.isSelectYes)
			{
				GameManager.ParamManager.SaveData.ResetAll();

				// The screen is covered before the UI is refreshed from the reset data, then
				// revealed a frame later.
				yield return FadeIn();

				m_UITitle.SetDiffBtn(GameManager.ParamManager.Player.IsOpenDiff);
				m_UITitle.SetTitleDiff(GameManager.ParamManager.Player.StageDiff);

				yield return null;

				yield return FadeOut();
			}
		}
	}
}
