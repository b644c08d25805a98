/*
 * Loads an asset bundle stored as a file in the cache or documents directory, downloading it there
 * first when initialize reports that a new load is needed. initialize must run first: it sets url,
 * m_localUrl and m_new_load, which loadAsync reads. loadAsync holds the AssetBundleRequest
 * critical section while it loads dependencies and then loops. On a new load it checks free
 * storage, waits for or starts a download and writes the bytes to m_localUrl, then runs the loop
 * again to load the file from disk. Errors show a dialog: retry repeats the failed step, and
 * cancel unlocks the section, aborts the listener and sets abort.
 */
using System.Collections;
using TallaVio.AUSTIN.AssetBundle.Loader;
using TallaVio.AUSTIN.Coroutine;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.ExtensionMethod;
using TallaVio.AUSTIN.Network;
using TallaVio.AUSTIN.Utility;

namespace TallaVio.AUSTIN.AssetBundle.LoadHandler
{
	public sealed class cLoadHandlerTypeDlcOnStrage : aLoadHandler
	{
		/// <summary>
		/// Set by initialize. When true, loadAsync downloads the file before loading it. It is
		/// cleared after a download round and set again when a load fails and the user chooses
		/// retry.
		/// </summary>
		private bool m_new_load = false;
		/// <summary>
		/// Local file path that the download is written to. url may be redirected by the loader's
		/// callback, but after a download it is set back to this path.
		/// </summary>
		private string m_localUrl = null;
		/// <summary>
		/// Chooses the cache path over the documents path as the base directory.
		/// </summary>
		private readonly bool m_isCache = false;

		public cLoadHandlerTypeDlcOnStrage( aLoader assetloader, bool isCache )
			: base( assetloader )
		{
			m_isCache = isCache;
		}

		public string getDataPath()
		{
			if ( m_isCache ) return cAssetBundleUtility.getCachePath();
			return cAssetBundleUtility.getDocumentsPath();
		}

		public override bool initialize()
		{
			url = getDataPath() + assetLoader.abname;
			m_localUrl = url;
			// The callback lets the loader replace url, and the returned flag decides whether
			// loadAsync downloads before loading.
			m_new_load = assetLoader.checkAndCleanupDlcAndFixedUrl( url, ( x ) => { url = x; } );
			return true;
		}

		protected override UnityEngine.AssetBundleCreateRequest createAssetBundle()
		{
			// After a download, url has been reset to m_localUrl, so this opens the file that was
			// just written.
			return UnityEngine.AssetBundle.LoadFromFileAsync( url );
		}

		public override IEnumerator loadAsync( System.Func<bool> permanentlyCallback )
		{
			var austin = cAustin.getInstance();
			// Every exit path below, including each cancel, calls unlockSection for this section.
			yield return cCriticalSectionManager.lockSection( eCriticalSection.AssetBundleRequest, true, "cDownloadHandlerTypeOnStrage.LoadAsync()" );
			cYieldSlicer slicer = cYieldSlicer.globalSlicer;

			www = null;

			string[] depNames;
			// Kept so that a failed load followed by retry can restore url before downloading
			// again.
			var backup_url = this.url;
			if ( this.hasDependencies( out depNames ) )
			{
				yield return loadAssetbundleDependenciesAsync( depNames );
			}
			// Yields a frame only when the global slicer asks for one, which spreads the work over
			// frames.
			if ( slicer.isYieldReturn ) yield return null;

			while ( true )
			{
				if ( m_new_load )
				{
					//--- ファイルのサイズチェック
					long ConsumptionSizeMB = ( assetLoader.ABTManifest.baseFileSize + assetLoader.ABTManifest.fileSize ) / ( 1024 * 1024 );
					// Sizes are in bytes and are divided with integer division. For example,
					// 3,000,000 + 2,000,000 bytes gives 4 MB, not 4.77. This dialog offers no
					// retry, and the load is aborted.
					if ( ConsumptionSizeMB > cStorageAvailable.getMB() )
					{
						var errorHandler = new cErrorHandler( eDialogMode.StrageAvailableShortage );
						yield return errorHandler.ErrorDialog();
						cCriticalSectionManager.unlockSection( eCriticalSection.AssetBundleRequest );

						// ユーザーによるキャンセル時
						if ( austin != null ) austin.getListner().abort();
						this.abort = true;
						yield break;
					}
					if ( slicer.isYieldReturn ) yield return null;

					//--- ダウンロード処理
					while ( true )
					{
						string url_doc = url;
						// Files at or above cWWWResume.ResumeDownloadUsedSize always use resume
						// mode; smaller files follow the background flag.
						bool resumeMode = ( assetLoader.ABTManifest.fileSize >= cWWWResume.ResumeDownloadUsedSize ? true : background );

						//--- DLのスキップ
						bool isDownloadSkip = false;

						// A download for the same bundle name already in mng.wwwList is reused
						// instead of starting a second one.
						cWWW existingWWW = mng.wwwList.Find( x => x.determineName.isSameDiscrimination( assetLoader.abname ) );
						if ( existingWWW != null )
						{
							//--- ダウンロード中ならスキップ
							isDownloadSkip = true;
							//--- DL始まり。
							if ( existingWWW.isDownload )
							{
								// Takes a reference while waiting for the shared download to
								// finish, and drops it with unload(false) afterwards.
								existingWWW.addReference();
								while ( existingWWW.isDownload ) yield return null;
								existingWWW.unload( false );
							}
						}
						if ( slicer.isYieldReturn ) yield return null;

						if ( !isDownloadSkip )
						{
							//--- 本当にダウンロードが行われる。
							www = cWWWFactory.createForDLCDownload( url_doc, m_localUrl, assetLoader.ABTManifest.fileSize, resumeMode );
							// The callback is evaluated once, when the download is created.
							www.permanently = permanentlyCallback();
							www.determineName = assetLoader.abname;
							www.baseName = assetLoader.path;
							www.addReference();
							www.isDownload = true;


							if (austin != null) austin.getListner().dlcServerConnecting(true);


							// The finally block pairs dlcServerConnecting(false) with the true
							// call above, even if the coroutine is stopped during the request.
							try
							{
							yield return www.requestDone( cDefine.NETWORK_TIMEOUT );
							}finally{
								if (austin != null) austin.getListner().dlcServerConnecting(false);
							}

							cErrorHandler errorHandler = new cErrorHandler( eDialogMode.Usually );

							// If the user chooses retry, control falls to the end of the inner
							// loop and the download starts again.
							if ( errorHandler.errorCheck( www ) )
							{
								yield return errorHandler.ErrorDialog();

								unloadWWW();
								if ( !errorHandler.isRetrySelected )
								{
									cCriticalSectionManager.unlockSection( eCriticalSection.AssetBundleRequest );
									// ユーザーによるキャンセル時
									if ( austin != null ) austin.getListner().abort();
									this.abort = true;
									yield break;
								}
							}
							else
							{
								//---中途データのチェック
								if ( www.isBiteDataExist == false )
								{
									//--- リクエストが失敗(ホントに失敗しているのか？)
									cErrorHandler broken = new cErrorHandler( eDialogMode.DataBroken );
									yield return broken.ErrorDialog();

									// The partial file is deleted before either retry or cancel.
									cAssetBundleUtility.deleteDLC( assetLoader.path );
									if ( !broken.isRetrySelected )
									{
										cCriticalSectionManager.unlockSection( eCriticalSection.AssetBundleRequest );
										// ユーザーによるキャンセル時
										if ( austin != null ) austin.getListner().abort();
										this.abort = true;
										yield break;
									}
									unloadWWW();
									continue;
								}

								// 書き込み
								eDialogMode errorDialogMode = eDialogMode.Usually;
								// Filled by the write callback, which also switches the dialog
								// mode to DataBroken.
								System.Exception exception = null;
								
								
								if (austin != null) austin.getListner().dlcServerConnecting(true);
								
								
								try
								{
									yield return cAssetBundleUtility.writeFileAsync( m_localUrl, www.bytes,
										( e, io ) => {
											exception = e;
											errorDialogMode = eDialogMode.DataBroken;
											cDebug.LogError( exception.Message );
										}
									);
								}finally{
									if (austin != null) austin.getListner().dlcServerConnecting(false);
								}


								if ( slicer.isYieldReturn ) yield return null;
								// The request is released whether or not the write succeeded.
								unloadWWW();
								if ( exception == null )
								{
									//--- DLC オンストレージ化
									try
									{
										// For non-asset-bundle data or download-only requests, the
										// written file is itself the result, so the method
										// finishes here with url pointing at it.
										if ( assetLoader.dataType == eLoadDataType.NoneAssetBundle || downloadOnly )
										{
											this.isDone = true;
											url = m_localUrl;
											cDebug.Log("Resource",  "[from dlc on strage] assetbundle_path = " + assetLoader.assetbundle_path);
											cCriticalSectionManager.unlockSection( eCriticalSection.AssetBundleRequest );
											yield break;
										}


										assetLoader.checkAndCleanupDlcAndFixedUrl( m_localUrl, null );
										url = m_localUrl;

										// Leaves the download loop with m_new_load still true, so
										// the outer loop runs again and loads the file from disk.
										break;
									}
									catch ( System.Exception e )
									{
									
										cDebug.LogError( "cDownloadHadlerTypeOnStrage() ... " + e.Message + ", " + e.Source );

										// An exception raised here is turned into the DataBroken
										// dialog below.
										errorDialogMode = eDialogMode.DataBroken;
									}
								}

								// Reached on a failed write or an exception. If the user chooses
								// retry, the inner loop downloads again.
								if ( errorDialogMode != eDialogMode.Usually )
								{
									cErrorHandler broken = new cErrorHandler( errorDialogMode );
									yield return broken.ErrorDialog();

									cAssetBundleUtility.deleteDLC( assetLoader.path );
									if ( !broken.isRetrySelected )
									{
										cCriticalSectionManager.unlockSection( eCriticalSection.AssetBundleRequest );
										// ユーザーによるキャンセル時
										if ( austin != null ) austin.getListner().abort();
										this.abort = true;
										yield break;
									}
								}
							}
						}
						else
						{
							// Another request handled the download, so only url is pointed at the
							// local file.
							url = m_localUrl;
							break;
						}
					}
					// Clearing the flag and continuing makes the next pass take the load branch,
					// unless downloadOnly is set.
					if ( m_new_load == true )
					{
						m_new_load = false;
						continue;
					}
				}
				else if ( downloadOnly == false )
				{
					// Set through a callback by loadAssetBundleAsync. If it stays 0, one frame is
					// yielded below.
					int yieldCount = 0;
					eDialogMode errorDialogMode = eDialogMode.Usually;

					if ( slicer.isYieldReturn ) yield return null;
					yield return loadAssetBundleAsync(
						( e ) => {
							errorDialogMode = e;
						},
						permanentlyCallback,
						( n ) => {
							yieldCount = n;
						} );

					if ( slicer.isYieldReturn ) yield return null;
					if ( errorDialogMode != eDialogMode.Usually )
					{
						unloadWWW();
						// Deletes the local file so that retry downloads a fresh copy.
						cAssetBundleUtility.deleteDLC( assetLoader.path );

						//---中途データのチェック
						cErrorHandler broken = new cErrorHandler( errorDialogMode );
						yield return broken.ErrorDialog();

						if ( !broken.isRetrySelected )
						{
							cCriticalSectionManager.unlockSection( eCriticalSection.AssetBundleRequest );
							// ユーザーによるキャンセル時
							if ( austin != null ) austin.getListner().abort();
							this.abort = true;
							yield break;
						}
						else
						{
							// Restores the first url and forces the download branch on the next
							// pass.
							url = backup_url;
							m_new_load = true;
							continue;
						}
					}
					if ( yieldCount == 0 ) yield return null;
				}
				// A download-only request with no new load arrives here directly and is marked
				// done.
				break;
			}
			cDebug.Log( "Resource", "[from dlc on strage] assetbundle_path = " + assetLoader.assetbundle_path );

			this.isDone = true;
			cCriticalSectionManager.unlockSection( eCriticalSection.AssetBundleRequest );
		}
	}
}
