/*
 * Loads a bundle from the app's local asset bundle path. Nothing happens when downloadOnly is set.
 * Otherwise, under the AssetBundleRequest critical section, it loads dependencies and then reads
 * the target. AssetBundle data is read with loadAssetBundleAsync, and other data types are read
 * with createWWWAsync from the same path. A failure shows a dialog. On success, isDone is set and
 * the section is unlocked.
 */
using System.Collections;
using System.IO;
using TallaVio.AUSTIN.AssetBundle.Loader;
using TallaVio.AUSTIN.Coroutine;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.ExtensionMethod;
using TallaVio.AUSTIN.Network;
using TallaVio.AUSTIN.Utility;

namespace TallaVio.AUSTIN.AssetBundle.LoadHandler
{
	public sealed class cLoadHandlerTypeStreamingAssets : aLoadHandler
	{
		public cLoadHandlerTypeStreamingAssets( aLoader assetloader )
			: base( assetloader )
		{
		}

		public override bool initialize()
		{
			// The path is the local bundle root joined with basename and passed through
			// replaceYen.
			url = Path.Combine( cAssetBundleUtility.localAssetBundlePath, assetLoader.basename ).replaceYen();

			return true;
		}

		protected override UnityEngine.AssetBundleCreateRequest createAssetBundle()
		{
			cDebug.Log( "Resource", "[from streaming assets] url = " + url );

			return UnityEngine.AssetBundle.LoadFromFileAsync( url );
		}

		public override IEnumerator loadAsync( System.Func<bool> permanentlyCallback )
		{
			// With downloadOnly set, the method ends before taking the lock and without setting
			// isDone.
			if ( downloadOnly )
			{
				yield break;
			}
			var austin = cAustin.getInstance();
			yield return cCriticalSectionManager.lockSection( eCriticalSection.AssetBundleRequest, true, "cDownloadHandlerTypeOnStreamingAssets.LoadAsync()" );

			cYieldSlicer slicer = cYieldSlicer.globalSlicer;

			www = null;
			string[] depNames;
			if ( this.hasDependencies( out depNames ) )
			{
				yield return loadAssetbundleDependenciesAsync( depNames );
			}
			if ( slicer.isYieldReturn ) yield return null;
			int yieldCount = 0;
			eDialogMode errorDialogMode = eDialogMode.Usually;

			if ( slicer.isYieldReturn ) yield return null;

			// Only AssetBundle data is opened as a bundle. Other types are fetched as raw data,
			// with the local path used as both URLs.
			if ( assetLoader.dataType == eLoadDataType.AssetBundle )
			{
				yield return loadAssetBundleAsync(
					( e ) => {
						errorDialogMode = e;
					},
					permanentlyCallback,
					( n ) => {
						yieldCount = n;
					} );

				if ( slicer.isYieldReturn ) yield return null;
			}
			else
			{
				string local_url = this.url;
				eCreateWWW createWWW_result = eCreateWWW.Done;
				cDebug.Log( "Resource", "[from streaming assets] local_url = " + local_url );
				yield return createWWWAsync( local_url, local_url, false, permanentlyCallback, ( r, o ) => { createWWW_result = o; } );
				// Any result other than Done is reported as DataBroken.
				if ( createWWW_result != eCreateWWW.Done ) errorDialogMode = eDialogMode.DataBroken;
			}
			// On cancel, the section is unlocked and the listener is aborted. In both branches the
			// coroutine ends here without setting isDone.
			if ( errorDialogMode != eDialogMode.Usually )
			{
				cErrorHandler broken = new cErrorHandler( errorDialogMode );
				yield return broken.ErrorDialog();

				if ( !broken.isRetrySelected )
				{
					cCriticalSectionManager.unlockSection( eCriticalSection.AssetBundleRequest );
					// ユーザーによるキャンセル時
					if ( austin != null ) austin.getListner().abort();
				}
				yield break;
			}
			// If the load yielded no frames, one frame is yielded here.
			if ( yieldCount == 0 ) yield return null;
			cDebug.Log( "Resource", "[from streaming assets] assetbundle_path = " + assetLoader.assetbundle_path );

			this.isDone = true;
			cCriticalSectionManager.unlockSection( eCriticalSection.AssetBundleRequest );
		}
	}
}
