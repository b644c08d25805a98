/*
 * Loads a DLC asset bundle by downloading its bytes and building the bundle from memory.
 * initialize builds the CDN url from the ABT manifest's DLC version. With no manifest, it uses the
 * listener's version instead and a cache-path local url. loadAsync loads dependencies first, then
 * downloads, repeating while the user picks retry. Raw data is wrapped as a non-bundle www; bundle
 * data goes through m_resultBytes to createAssetBundle via loadAssetBundleAsync. On a failure a
 * dialog is shown: declining sets abort and tells the listener, and accepting restarts the whole
 * attempt.
 */
using System.Collections;
using TallaVio.AUSTIN.AssetBundle.Loader;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.ExtensionMethod;
using TallaVio.AUSTIN.Network;
using UnityEngine;

namespace TallaVio.AUSTIN.AssetBundle.LoadHandler
{
	public sealed class cLoadHandlerTypeDlcOnMemory : aLoadHandler
	{
		/// <summary>
		/// Bytes passed from loadAsync to createAssetBundle; they must be set before
		/// loadAssetBundleAsync runs.
		/// </summary>
		private byte[] m_resultBytes;

		private string m_localUrl;

		public cLoadHandlerTypeDlcOnMemory(aLoader assetloader) : base(assetloader)
		{
		}

		public override bool initialize()
		{
			if (assetLoader.ABTManifest != null)
			{
				var temp_dlcVersion = assetLoader.ABTManifest.dlcVersion;
				url = cAssetBundleUtility.getCdnURL(temp_dlcVersion) + assetLoader.abname;
				// With a manifest, the local url is the same as the remote one.
				m_localUrl = url;
			}
			else
			{
				var austin = cAustin.getInstance();
				var temp_dlcVersion = austin.getListner().dlcVersion;
				url = cAssetBundleUtility.getCdnURL(temp_dlcVersion) + assetLoader.abname;
				m_localUrl = cAssetBundleUtility.getCachePath() + assetLoader.abname;
			}
			return true;
		}

		protected override AssetBundleCreateRequest createAssetBundle()
		{
			return UnityEngine.AssetBundle.LoadFromMemoryAsync(m_resultBytes);
		}

		public override IEnumerator loadAsync(System.Func<bool> permanentlyCallback)
		{
			cAustin austin = cAustin.getInstance();
			this.www = null;
			// Kept so that each retry restarts with the url from initialize.
			string backup_url = this.url;
			byte[] resultBytes = null;
			string[] depNames = null;

			// 依存関係にあるタイトルをロード
			if (hasDependencies(out depNames))
			{
				yield return loadAssetbundleDependenciesAsync(depNames);
			}

			eDialogMode errorDialogMode;
			// Outer loop: one full attempt per pass. continue means the user chose retry after a
			// failure.
			while (true)
			{
				// Inner loop repeats the download only while createWWWAsync reports Retry.
				while (true)
				{
					var downloadSkip = false;
					// 既に読み込まれているアセットの場合、
					// DLがまだ終わっていない場合は終わるまで待つ
					var existingWWW = mng.wwwList.Find(x => x.determineName.isSameDiscrimination(assetLoader.abname));
					// If a www with the same name exists, no new download is made. If that www is
					// still downloading, a reference is added, the loop waits until it finishes,
					// and then it is unloaded with unload(false).
					if (existingWWW != null)
					{
						downloadSkip = true;
						if (existingWWW.isDownload)
						{
							existingWWW.addReference();
							while (existingWWW.isDownload)
							{
								yield return null;
							}
							existingWWW.unload(false);
						}
					}

					if (downloadSkip == false)
					{
						eCreateWWW createWWW_result = eCreateWWW.Done;
						yield return createWWWAsync(this.url, m_localUrl, true, permanentlyCallback, (r, e) =>
						 {
							 resultBytes = r; createWWW_result = e;
						 });
						// The download www is released right away; its bytes were already handed
						// out through the callback.
						unloadWWW();

						if (createWWW_result != eCreateWWW.Retry)
						{
							break;
						}
					}
					else
					{
						break;
					}
				}

				// Null bytes, from Abort or DataBroken, bring up the data-broken dialog. Declining
				// aborts and accepting restarts the outer loop.
				if (resultBytes == null)
				{
					var dataBroken = new cErrorHandler(eDialogMode.DataBroken);
					yield return dataBroken.ErrorDialog();
					if (!dataBroken.isRetrySelected)
					{
						if (austin != null)
						{
							austin.getListner().abort();
						}
						abort = true;
						yield break;
					}
					this.url = backup_url;
					continue;
				}

				if (assetLoader.dataType == eLoadDataType.NoneAssetBundle)
				{
					this.www = cWWWFactory.createForNoneAssetBundle(resultBytes);
					this.www.permanently = permanentlyCallback();
					this.www.determineName = assetLoader.abname + "_" + assetLoader.type.ToString();
					this.www.baseName = assetLoader.path;
					this.www.addReference();
					this.isDone = true;
					cDebug.Log("Resource", "[from dlc on memory] assetbundle_path = " + assetLoader.assetbundle_path);
					yield break;
				}
				errorDialogMode = eDialogMode.Usually;
				// Must be set before loadAssetBundleAsync, whose createAssetBundle reads it.
				m_resultBytes = resultBytes;
				yield return loadAssetBundleAsync((e) => errorDialogMode = e, permanentlyCallback, (n) => { });

				// Any mode other than Usually means no bundle was created, and the dialog shows
				// that mode.
				if (errorDialogMode != eDialogMode.Usually)
				{
					var dataBroken = new cErrorHandler(errorDialogMode);
					yield return dataBroken.ErrorDialog();
					if (!dataBroken.isRetrySelected)
					{
						if (austin != null)
						{
							austin.getListner().abort();
						}
						abort = true;
						yield break;
					}
					this.url = backup_url;
					continue;
				}
				cDebug.Log("Resource", "[from dlc on memory] assetbundle_path = " + assetLoader.assetbundle_path);
				this.isDone = true;
				yield break;
			}
		}
	}
}
