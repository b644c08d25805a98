/*
 * Base for handlers that fetch one asset bundle described by an aLoader. Each handler registers
 * itself with the shared cAssetBundleManager when it is built, and leaves it when its reference
 * count drops to zero. Subclasses set url in initialize, then run loadAsync. loadAsync can call
 * hasDependencies and loadAssetbundleDependenciesAsync first, then createWWWAsync to download
 * bytes, then loadAssetBundleAsync to turn them into an AssetBundle through the subclass's
 * createAssetBundle. Downloads and bundles are shared through the manager's wwwList and
 * assetBundleList, matched by name, with a reference added on each reuse here. Results come back
 * through callbacks and through the www, isDone and abort properties.
 */
using System.Collections;
using TallaVio.AUSTIN.AssetBundle.Loader;
using TallaVio.AUSTIN.Coroutine;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.ExtensionMethod;
using TallaVio.AUSTIN.Network;
using TallaVio.AUSTIN.Referencer;
using TallaVio.AUSTIN.Utility;
using UnityEngine;

namespace TallaVio.AUSTIN.AssetBundle.LoadHandler
{
	public abstract class aLoadHandler : aReferenceObject
	{
		/// <summary>
		/// Cached manager, read through mng, which fetches the singleton on first use.
		/// </summary>
		private cAssetBundleManager m_mng;

		public string url { get; protected set; }

		public cWWW www { get; protected set; }

		public bool isDone { get; protected set; }

		public bool abort { get; protected set; }

		public bool background { get; set; }

		public bool downloadOnly { get; set; }

		/// <summary>
		/// Bundles this asset depends on: reused ones first, then newly loaded ones, as filled by
		/// loadAssetbundleDependenciesAsync. Set to null once the handler is released to zero
		/// references.
		/// </summary>
		public ArrayList dependenciesAssetBundle { get; protected set; }

		public readonly aLoader assetLoader;

		protected cAssetBundleManager mng
		{
			get
			{
				if (m_mng == null)
				{
					m_mng = cAssetBundleManager.getInstance();
				}
				return m_mng;
			}
		}

		/// <summary>
		/// Result reported by createWWWAsync. Done comes with bytes. Abort means the user declined
		/// to retry and Retry means they accepted. DataBroken means reading the bytes threw.
		/// </summary>
		protected enum eCreateWWW
		{
			Done, Abort, DataBroken, Retry
		}

		public aLoadHandler(aLoader assetloader)
		{
			assetLoader = assetloader;
			// Registration happens in the constructor, so the manager holds the handler from the
			// start; release removes it again.
			mng.addDownloadHandlerList(this);
			dependenciesAssetBundle = new ArrayList();
		}

		public abstract bool initialize();

		public abstract IEnumerator loadAsync(System.Func<bool> permanentlyCallback);

		protected abstract AssetBundleCreateRequest createAssetBundle();

		/// <summary>
		/// Drops one reference. At zero or below, the dependency list is cleared and the handler
		/// leaves the manager's download list. The count from the base is returned unchanged.
		/// </summary>
		public override int release()
		{
			var refCount = base.release();
			if (refCount <= 0)
			{
				dependenciesAssetBundle = null;
				if (mng != null)
				{
					mng.removeDownloadHanlderList(this);
				}
			}
			return refCount;
		}

		/// <summary>
		/// Asks the loaded AssetBundleManifest for all dependencies of unityAbName, which carries
		/// the hash when an ABT manifest exists. Returns false with null names when no manifest is
		/// loaded, and false for an empty list.
		/// </summary>
		protected bool hasDependencies(out string[] depNames)
		{
			if (mng.manifest == null)
			{
				depNames = null;
				return false;
			}
			depNames = mng.manifest.GetAllDependencies(assetLoader.unityAbName);
			return ((depNames != null) && (depNames.Length > 0)) ? true : false;
		}

		protected IEnumerator loadAssetbundleDependenciesAsync(string[] depNames)
		{
			if (mng.manifest == null)
			{
				yield break;
			}

			// corList holds the pooled load coroutines, abList the new bundles, and filenames the
			// dependencies that are not loaded yet.
			var corList = new ArrayList();
			var abList = new ArrayList();
			var filenames = new ArrayList();
			foreach (var depName in depNames)
			{
				// The manifest key is the part before the first underscore, e.g. "chara_x1" gives
				// "chara". The mng read above has already set m_mng, so this direct field use sees
				// the manager.
				var manifest = m_mng.getABTManifest(depName.Split('_')[0], eAssetBundleManifestGetMode.AssetBundleName);
				// A dependency with no ABT manifest entry is skipped and never loaded.
				if (manifest != null)
				{
					cAssetBundle item = null;

					// 既に読み込まれている別パッケージの依存アセットの場合は、Listに
					cAssetBundle tempAssetBundle = mng.assetBundleList.Find(
							x => x.determineName.isSameDiscrimination(manifest.fileName));
					// An already loaded bundle is shared: one extra reference is taken and it goes
					// straight into the dependency list.
					if (tempAssetBundle != null)
					{
						tempAssetBundle.addReference();
						item = tempAssetBundle;
						dependenciesAssetBundle.Add(item);
					}

					if (item == null)
					{
						filenames.Add(manifest.fileName);
					}
				}
			}

			// Each missing dependency gets its own cAssetBundle of type Dependencies, taking this
			// handler's downloadOnly and background flags. All the loads are pooled to run
			// together.
			foreach (string filename in filenames)
			{
				var ab = new cAssetBundle(filename, eLoadType.Dependencies, downloadOnly, background);
				cCoroutine.pool(ab.loadAsync(), corList);
				abList.Add(ab);
			}
			// Steps the pooled loads once per frame until cCoroutine.run returns false.
			while (cCoroutine.run(corList))
			{
				yield return null;
			}

			foreach (cAssetBundle ab in abList)
			{
				// New dependencies are marked permanently and added only after the whole batch
				// finishes.
				ab.permanently = true;
				dependenciesAssetBundle.Add (ab);
			}
		}

		protected IEnumerator loadAssetBundleAsync(System.Action<eDialogMode> errorModeCallback, System.Func<bool> permanentlyCallback, System.Action<int> yieldCountCallback)
		{
			var slicer = cYieldSlicer.globalSlicer;
			var errorDialogMode = eDialogMode.Usually;
			// 既に読み込まれているアセットの場合は、同じWWWを使用する
			var existingWWW = mng.wwwList.Find(x => x.determineName.isSameDiscrimination(assetLoader.abname));
			if (existingWWW != null)
			{
				existingWWW.addReference();
				while (existingWWW.isLoadAssetBundle)
				{
					yield return null;
				}
				www = existingWWW;
				errorDialogMode = www.errorDialogMode;
			}

			// Gives up the frame only when the shared slicer asks for it, spreading the work over
			// frames.
			if (slicer.isYieldReturn)
			{
				yield return null;
			}
			if (www == null)
			{
				AssetBundleCreateRequest assetBundleRequest = null;
				// Any exception while building the www or starting the request leaves
				// assetBundleRequest null. The www is then marked NetworkNowSituation with a null
				// bundle, here or in the branch below.
				try
				{
					www = cWWWFactory.createForLoadAssetBundle();
					www.permanently = permanentlyCallback();
					www.determineName = assetLoader.abname;
					www.baseName = assetLoader.path;
					www.addReference();
					assetBundleRequest = createAssetBundle();
					assetBundleRequest.allowSceneActivation = true;
				}
				catch (System.Exception e)
				{
					cDebug.LogError("aDownloadHandler.loadAssetBundleAsync() ... " + e.Message + ", " + e.Source);
					if (www != null)
					{
						www.errorDialogMode = errorDialogMode = eDialogMode.NetworkNowSituation;
						www.setAssetbundle(null);
					}
				}
				if (assetBundleRequest != null)
				{
					while (!assetBundleRequest.isDone)
					{
						yield return null;
					}
					if (slicer.isYieldReturn)
					{
						yield return null;
					}
					var assetBundle = assetBundleRequest.assetBundle;
					// A finished request with no bundle counts as a network-situation error, and
					// the www holds a null bundle.
					if (assetBundle == null)
					{
						www.errorDialogMode = errorDialogMode = eDialogMode.NetworkNowSituation;
						www.setAssetbundle(null);
					}
					else
					{
						www.setAssetbundle(assetBundle);
					}

					if (slicer.isYieldReturn)
					{
						yield return null;
					}
				}
				else if (www != null)
				{
					www.errorDialogMode = errorDialogMode = eDialogMode.NetworkNowSituation;
					www.setAssetbundle(null);
				}
			}
			// Reached after reuse, success and failure alike, so the caller learns the resulting
			// mode on each of these paths.
			errorModeCallback(errorDialogMode);
		}

		/// <summary>
		/// Downloads into a fresh www made from url and localUrl, sized from the ABT manifest. The
		/// listener's connecting flag is set only when usedListener is true, and a finally block
		/// clears it again even if the wait is cut short. On a download error, the dialog is shown
		/// and the www is unloaded: declining reports Abort and tells the listener, accepting
		/// reports Retry. On success the bytes are read, and a throw there reports DataBroken.
		/// Bytes are passed only with Done.
		/// </summary>
		protected IEnumerator createWWWAsync(string url, string localUrl, bool usedListener, System.Func<bool> permanentlyCallback, System.Action<byte[], eCreateWWW> resultCallback)
		{
			cAustin austin = cAustin.getInstance();
			byte[] resultBytes = null;
			// A size of 0 is passed when the loader has no ABT manifest.
			long filesize = (assetLoader.ABTManifest != null) ? assetLoader.ABTManifest.fileSize : 0;
			this.www = cWWWFactory.createForDLCDownload(url, localUrl, filesize, false);
			this.www.permanently = permanentlyCallback();
			var errorHandler = new cErrorHandler(eDialogMode.Usually);
			www.determineName = assetLoader.abname;
			www.baseName = assetLoader.path;
			www.addReference();
			www.isDownload = true;

			if (austin != null && usedListener)
			{
				austin.getListner().dlcServerConnecting(true);
			}
			try
			{
				yield return www.requestDone(cDefine.NETWORK_TIMEOUT);
			}
			finally
			{
				if (austin != null && usedListener)
				{
					austin.getListner().dlcServerConnecting(false);
				}
			}
			if (errorHandler.errorCheck(www))
			{
				yield return errorHandler.ErrorDialog();
				// The www is dropped before reporting, so a retry starts from a new download.
				unloadWWW();
				if (!errorHandler.isRetrySelected)
				{
					if (austin != null && usedListener)
					{
						austin.getListner().abort();
					}
					resultCallback(null, eCreateWWW.Abort);
					yield break;
				}
				resultCallback(null, eCreateWWW.Retry);
				yield break;
			}
			else
			{
				try
				{
					// Reading bytes can throw; that is reported as DataBroken, not as a network
					// error.
					resultBytes = www.bytes;
				}
				catch (System.Exception e)
				{
					cDebug.LogError(e.Message);
					resultCallback(null, eCreateWWW.DataBroken);
					yield break;
				}
			}
			resultCallback(resultBytes, eCreateWWW.Done);
		}

		/// <summary>
		/// Disposes the www, unloads it with unload(false) and clears isDownload, which ends loops
		/// waiting on that flag, then drops the reference. Does nothing when www is null.
		/// </summary>
		protected void unloadWWW()
		{
			if (www != null)
			{
				www.disposeWWW();
				www.unload(false);
				www.isDownload = false;
				www = null;
			}
		}
	}
}
