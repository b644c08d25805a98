/*
 * Runs the ending scene. Load pulls two UI prefabs from an asset bundle, parents them under the
 * inspector-assigned canvas and caches their result components while hidden; Exec relies on both
 * caches being filled. Exec shows the all-clear summary with the ending music, pauses, plays the
 * epilogue text, then stops the music and requests the Title scene.
 */
namespace King.Ending
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public class mbSceneControllerEnding : mbSceneController
	{
		/// <summary>
		/// Number of epilogue lines, read as keys EndingText01 to EndingText22.
		/// </summary>
		private const int ENDING_TEXT_MAX	= 22;
		
		// インスペクタから設定するUIのキャンバス	
		public Canvas m_UICanvas;
		//--------
		// UIのキャッシュ
		//--------
		private King.Home.mbUIHomeResult	m_UIEndingMain				= null;
		private King.Home.mbUIHomeResult	m_UIEndingEpilogue			= null;
		
		void Update()
		{
		}
		
		public override System.Collections.IEnumerator Load()
		{
			TallaVio.AUSTIN.AssetBundle.cAssetBundleManager abm = GameManager.Austin.assetBundleManager;
			
			TallaVio.AUSTIN.AssetBundle.cAssetBundle ab = abm.loadDirectory(
				"PrefabAssets/Ending/",
				"UIEndingMain",
				"UIEndingEpilogue");
			
			// Waits for the bundle to finish loading before any object is taken from it.
			yield return ab;
			
			// UIエンディング
			GameObject obj		= Instantiate( ab.getObjectFromName("UIEndingMain") ) as GameObject;
			obj.transform.SetParent( m_UICanvas.transform ) ;
			// Position and scale are reset after parenting, so the UI sits at the canvas origin at
			// normal size.
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UIEndingMain		= obj.GetComponent<King.Home.mbUIHomeResult>();
			// Kept hidden until Exec has given it its text.
			m_UIEndingMain.gameObject.SetActive( false );

			// エピローグ
			obj					= Instantiate( ab.getObjectFromName("UIEndingEpilogue") ) as GameObject;
			obj.transform.SetParent( m_UICanvas.transform ) ;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UIEndingEpilogue		= obj.GetComponent<King.Home.mbUIHomeResult>();
			m_UIEndingEpilogue.gameObject.SetActive( false );

		}//Load()
		
		public override System.Collections.IEnumerator Exec()
		{			
			// ゲームクリア専用の文章
			List<string> ending_text = new List<string>();
			for( int i = 0; i < 3; ++i )
			{
				// Builds keys ResultReport_AllClear01 to 03: the loop index is shifted by one and
				// padded to two digits.
				string key = string.Format( "ResultReport_AllClear{0:00}", ( i + 1 ) );
				ending_text.Add( GetLocalizeText( key ) );
			}
			m_UIEndingMain.SetTextList( ending_text.ToArray() );
			m_UIEndingMain.gameObject.SetActive( true );

			// メイン文１
			yield return FadeOut();

			// BGM再生
			if( TallaVio.AUSM.cBgm.isPlaying )
			{
				// Any music still playing is stopped before the ending track starts.
				TallaVio.AUSM.cBgm.Stop();
			}
			TallaVio.AUSM.cBgm.Play( TallaVio.AUSM.eBgmId.Ending, 0.5f );

			yield return m_UIEndingMain.Exec(0);
			yield return FadeIn();
			m_UIEndingMain.gameObject.SetActive( false );

			// Pause between the summary and the epilogue.
			yield return new WaitForSeconds(2f);

			// エピローグ　メイン文
			// ゲームクリア専用の文章
			List<string> epilogue_text = new List<string>();
			for( int i = 0; i < ENDING_TEXT_MAX; ++i )
			{
				string key = string.Format( "EndingText{0:00}", ( i + 1 ) );
				epilogue_text.Add( GetLocalizeText( key ) );
			}
			m_UIEndingEpilogue.SetTextList( epilogue_text.ToArray() );
			m_UIEndingEpilogue.gameObject.SetActive( true );
			
			yield return FadeOut();

			yield return m_UIEndingEpilogue.ExecEpilogu( 3f, 6f );
 			yield return FadeIn();
			
			// Hidden once the epilogue has finished, before the music stops and the title scene is
			// requested.
			m_UIEndingEpilogue.gameObject.SetActive( false );

			// BGMを止める
			TallaVio.AUSM.cBgm.Stop();

			// トップ画面へ
			SetNextScene("Title");

		}//Exec()
	} //mbSceneControllerEnding
} //King.Ending
