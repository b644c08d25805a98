/*
 * Wraps one asset bundle load as a reference-counted yield instruction that callers can wait on
 * until the bundle load and any queued asset loads have finished. The loader type picks what is
 * read. loadAsync then either downloads through a load handler or reads from resources, under a
 * critical section. A download reuses a handler already running for the same bundle name and waits
 * while the manager holds DownloadHanderLimit handlers. loadAssetAsync hands out ticket numbers,
 * so asset loads on one instance run one at a time in call order. The binder constructors share
 * another bundle's asset pool. The first addReference registers the instance with
 * cAssetBundleManager, and the unload that brings the count to zero releases the pool reference,
 * bundles and loader and unregisters it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TallaVio.AUSTIN.ExtensionMethod;
using TallaVio.AUSTIN.AssetBundle.Loader;
using TallaVio.AUSTIN.AssetBundle.LoadHandler;
using TallaVio.AUSTIN.Referencer;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.Network;
using TallaVio.AUSTIN.Utility;
using TallaVio.AUSTIN.Binary;
using TallaVio.AUSTIN.Coroutine;

namespace TallaVio.AUSTIN.AssetBundle
{
	/// <summary>
	/// cAssetBundleManager が管理しているAssetBundleクラス.
	/// </summary>
	public sealed partial class cAssetBundle : aReferenceCustomYieldInstruction
	{
		/// <summary>
		/// マニフェストの読み込みタイプリスト.
		/// </summary>
        public static readonly eLoadType[] LoadType_Manifest = new[] {
				eLoadType.ABTManifest,
                eLoadType.Manifest,
				eLoadType.ABTManifestDLC,
				eLoadType.ManifestDLC
		};
		/// <summary>
		/// 同時にダウンロードしていい数.
		/// </summary>
		public const Int32 DownloadHanderLimit = 4;

		/// <summary>
		/// ローダーのファクトリ.
		/// </summary>
		private delegate aLoader dLoaderFactory(cAssetBundle ab, string path, eLoadType type);
		/// <summary>
		/// ダウンロードハンドラのファクトリ.
		/// </summary>
		private delegate aLoadHandler dLoadHandlerFactory(aLoader loader);

		/// <summary>
		/// ローダーのファクトリクラス.
		/// </summary>
		private static readonly dLoaderFactory[] LoaderFactory = new dLoaderFactory[]
		{
			(ab, path, type) => new cLoaderTypeABTManifest(ab, path, type),
			(ab, path, type) => new cLoaderTypeManifest(ab, path, type),
			(ab, path, type) => new cLoaderTypeABTManifest(ab, path, type),
			(ab, path, type) => new cLoaderTypeManifest(ab, path, type),
			(ab, path, type) => new cLoaderTypeSingleObject(ab, path, type),
			(ab, path, type) => new cLoaderTypeDirectory(ab, path, type),
			(ab, path, type) => new cLoaderTypeDependencies(ab, path, type)
		};
		/// <summary>
		/// ダウンロードハンドラのファクトリクラス.
		/// </summary>
		private static readonly dLoadHandlerFactory[] LoadHanderFactory = new dLoadHandlerFactory[]
		{
			loader => new cLoadHandlerTypeStreamingAssets(loader),
			loader => new cLoadHandlerTypeDlcOnStrage(loader, true),
			loader => new cLoadHandlerTypeDlcOnStrage(loader, false),
			loader => new cLoadHandlerTypeDlcOnMemory(loader)
		};
		// フィールド.
		/// <summary> Persistent指定 </summary>
		private bool m_permanently;
		/// <summary> 読み込みで取得したUnityObject </summary>
		private UnityEngine.Object m_loadObject;
		/// <summary> cAssetBundle.loadTextを使用時にキャッシュする為に使用 </summary>
		private Dictionary<string, byte[]> m_textAssetsByte;
		/// <summary> cAssetBundle.loadTextを使用時にキャッシュする為に使用 </summary>
		private Dictionary<string, string> m_textAssetsString;
		/// <summary>
		/// Bundles the download handler reports as dependencies; unloadAssetBundle unloads each
		/// through its own reference-counted unload.
		/// </summary>
		private ArrayList m_dependenciesAssetBundle;
		/// <summary>
		/// ロード用キューカウンタで使用するロード済み調査リストクラス.
		/// </summary>
		private Queue<Int32> m_LoadAssetAsyncQueue = new Queue<Int32>();
		/// <summary>
		/// Scratch list reused by every loadAssetPreProcessAsync run; it is cleared at the start
		/// and the callback gets a ToArray copy; runs happen only for the ticket at the head of
		/// m_LoadAssetAsyncQueue.
		/// </summary>
		private List<String> m_LoadAssetPreProcessAsync_loadNamesList = new List<string>();
		/// <summary>
		/// Cached manager, filled lazily by the mng property.
		/// </summary>
		private cAssetBundleManager m_mng;
		/// <summary>
		/// Asset pool borrowed from a binder bundle; the constructor takes a reference to it and
		/// unload releases it.
		/// </summary>
		private cAssetPool m_refAssetPool;
		/// <summary>
		/// Copied onto a newly created download handler in loadAsync; a shared handler keeps its
		/// own settings.
		/// </summary>
		private readonly Boolean m_downloadOnly;
		private readonly Boolean m_background;
		/// <summary>
		/// Next ticket number handed out by loadAssetAsync; e.g. three calls get 0, 1 and 2 and run
		/// in that order.
		/// </summary>
		private Int32 m_loadingAssetsCounter;

		/// <summary>
		/// コンストラクタです.
		/// </summary>
		/// <param name="path">パス</param>
		/// <param name="type">キャッシュ種類</param>
		public cAssetBundle(string path, eLoadType type, Boolean downloadOnly, Boolean background)
		{
			// Flags are set before createLoader, which passes this instance to the loader factory.
			m_downloadOnly = downloadOnly;
			m_background = background;
			m_refAssetPool = null;
			www = null;
			isLoading = false;
			m_loadObject = null;
			loadManifest = null;

			// Builds the loader by indexing LoaderFactory with the enum value.
			createLoader(type, path);

			determineName = path;
			// For ABTManifestDLC the name gets a suffix, e.g. path "list" becomes
			// "list_ABTManifestDLC", keeping it apart from an ABTManifest load of the same path.
			if (type == eLoadType.ABTManifestDLC)
			{
				determineName += "_" + type.ToString();
			}

			// The first reference registers this instance with cAssetBundleManager.
			addReference();
		}
		/// <summary>
		/// コンストラクタです.
		/// </summary>
		/// <param name="binderAssetBundle">アセットバンドルを共有</param>
		/// <param name="path">パス</param>
		/// <param name="type">キャッシュ種類</param>
		public cAssetBundle(cAssetBundle binderAssetBundle, String path, eLoadType type)
		{
			m_downloadOnly = binderAssetBundle.m_downloadOnly;
			m_background = binderAssetBundle.m_background;
			m_refAssetPool = null;
			www = null;
			isLoading = false;
			m_loadObject = null;
			loadManifest = null;

			// The loader takes the binder's loader type and path, so this instance reads the same
			// bundle, while determineName follows the given path.
			createLoader(binderAssetBundle.loader.type, binderAssetBundle.loader.path);

			determineName = path;

			addReference();
			// Only loaders that allow added loads can share the binder's pool; otherwise the error
			// is logged and the instance keeps its own pool.
			if (!loader.isAddLoadEnabled)
			{
				cDebug.LogError("Load Asset Process:deny type = " + loader.type);
			}
			else
			{
				// Trim removes leading and trailing slashes, e.g. "/ui/menu/" gives "ui/menu".
				loader.determineName = binderAssetBundle.determineName.Trim('/');
                loader.binderAssetPool = binderAssetBundle.assetPool;
				// The extra pool reference keeps the shared pool alive until this instance's
				// unload releases it.
				m_refAssetPool = binderAssetBundle.assetPool;
				m_refAssetPool.addReference();
			}
		}
		/// <summary>
		/// コンストラクタです.
		/// </summary>
		/// <param name="binderAssetBundle">アセットバンドルを共有</param>
		/// <param name="fileName">UnityObjectのファイル名</param>
		/// <param name="path">パス</param>
		/// <param name="type">キャッシュ種類</param>
		public cAssetBundle(cAssetBundle binderAssetBundle, String fileName, String path, eLoadType type, Boolean downloadOnly, Boolean background)
		{
			m_downloadOnly = downloadOnly;
			m_background = background;
			m_refAssetPool = null;
			www = null;
			isLoading = false;
			m_loadObject = null;
			loadManifest = null;

			createLoader(type, path);

			determineName = path;

			addReference();

			// Reuses an object the binder already loaded under fileName, so loadObject returns it
			// without a new load.
			cAssetPoolItem data = binderAssetBundle.assetPool.find(a => CSString.isSameDiscrimination(fileName, a.obj));
			if (data != null)
			{
				m_loadObject = data.obj;
				data.update();
			}

			// When nothing was found, the loader is given the binder's pool to load into.
			if (m_loadObject == null)
			{
				loader.binderAssetPool = binderAssetBundle.assetPool;
			}
		}
		/// <summary> ローダのAssetBundleのアクセスクラスを取得（読み込みクラス） </summary>
		public aLoader loader { get; private set; }
		/// <summary> ローダしたURLを取得 </summary>
		public String url { get; private set; }
		/// <summary> WWWクラスを取得 </summary>
		public cWWW www { get; private set; }
		/// <summary> 読み込みフラグ(complete)。cAssetBundle.loadText() を使用した時は、cAssetPool の初期化時に(true)になります。</summary>
		public Boolean isLoading { get; private set; }
		/// <summary> loadManifest を取得 </summary>
		public AssetBundleManifest loadManifest { get; private set; }
		/// <summary>
		/// 非同期でHD、アニメーションクリップなど詳細データを読み込み中かどうか.
		/// </summary>
		public Boolean isLoadingAssets { get { return m_LoadAssetAsyncQueue.Count > 0; } }
		/// <summary>
		/// 読み込み中かどうか.
		/// </summary>
		public override bool keepWaiting { get { return isLoading || isLoadingAssets; } }
		/// <summary>
		/// コンストラクタを利用した側がloader.assetPool.additiveModeプロパティをセットする場合は、
		/// ローディングが完了し、そしてloadAssetAsyncを発行する前に変更を行わない場合は正常に動作が行いません.
		/// </summary>
		public Boolean assetPoolAdditiveMode { get { return loader == null ? false : loader.assetPool.additiveMode; } set { if (loader != null) { loader.assetPool.additiveMode = value; } } }
		/// <summary>管理クラスを取得</summary>
		private cAssetBundleManager mng { get { return m_mng == null ? m_mng = cAssetBundleManager.getInstance() : m_mng; } }
		/// <summary> Persistentで設定。カウンタがゼロになってもアセットを解放しない場合は true を設定 </summary>
		public Boolean permanently
		{
			get
			{
				return m_permanently;
			}
			set
			{
				m_permanently = value;
				// Passes the flag to an existing www at once; loadAsync also copies it after a
				// download, so a value set before the load finishes is kept.
				if (null != www)
				{
					www.permanently = value;
				}
			}
		}
		// 内部用.
		private T getTextAssetsFromName<T>(string name, Dictionary<string, T> dict, Func<TextAsset, T> callback) where T : class
		{
			try
			{
				// The cache dictionaries stay null until loadBytesDeployment or loadTextDeployment
				// runs; before then every lookup goes straight to the asset.
				if (dict != null)
				{
					lock (dict)
					{
						if (dict.ContainsKey(name))
						{
							return dict[name];
						}
					}
				}

				// A cache miss converts the TextAsset through the callback and returns the value
				// without storing it in the dictionary.
				var tex = getTextAssetFromName(name);
				if (tex != null)
				{
					return callback(tex);
				}
			}
			catch (Exception exp)
			{
				// Any exception, including one thrown by the callback, is logged and turned into
				// null.
				cDebug.LogException(exp);
				return null;
			}
			// Reached only when the name is not cached and no TextAsset with that name exists.
			cDebug.LogException(new Exception("cAssetBundle.getTextAssetsFromNam() " + name + " is not found!"));
			return null;
		}
		/// <summary>
		/// 読み込みキャッシュデータを取得.
		/// 非同期で取得中(loadAssetAsync() をしてateLoadingがfalseになっていない時は、nullが返ります).
		/// 直接、TextLoader を使用した場合は、nullを返しす為、cAssetBundle.loadTextAsset や cAssetBundle.getTextAssetFromName を使用
		/// </summary>
		public UnityEngine.Object loadObject
		{
			get
			{
				// An object reused from a binder pool comes first; otherwise the first item of the
				// asset pool, or null if the pool is missing or empty.
				return m_loadObject != null ? m_loadObject : (assetPool != null && 0 < assetPool.count ? assetPool[0].obj : null);
			}
		}
		/// <summary>
		/// 読み込みキャッシュデータを取得.
		/// 非同期で取得中(loadAssetAsync() をしてateLoadingがfalseになっていない時は、nullが返ります).
		/// </summary>
		/// <param name="name">名称</param>
		/// <returns>UnityEngine.Object</returns>
		public UnityEngine.Object getObjectFromName(String name)
		{
			return getObjectFromName<UnityEngine.Object>(name);
		}
		/// <summary>
		/// 読み込みキャッシュデータを取得.
		/// 非同期で取得中(loadAssetAsync() をしてateLoadingがfalseになっていない時は、nullが返ります).
		/// </summary>
		public UnityEngine.TextAsset loadTextAsset
		{
			get
			{
				// This is a direct cast, so a loaded object that is not a TextAsset throws
				// InvalidCastException.
				return (UnityEngine.TextAsset)loadObject;
			}
		}
		/// <summary>
		/// 読み込みキャッシュデータを取得.
		/// 非同期で取得中(loadAssetAsync() をしてateLoadingがfalseになっていない時は、nullが返ります).
		/// </summary>
		/// <param name="name">名称</param>
		/// <returns>UnityEngine.TextAsset</returns>
		public UnityEngine.TextAsset getTextAssetFromName(String name)
		{
			return getObjectFromName<UnityEngine.TextAsset>(name);
		}
		/// <summary>
		/// loadTextAsset.bytes.
		/// ※注意されたし.
		/// ※WWAが処理中の場合は、WWAのbytesから取得する為、結果は同じ.
		/// byte[]を結果でキャッシュ、または取得します.
		/// 指定なしで返すキャッシュは最初の要素を返します.
		/// </summary>
		public Byte[] loadBytes
		{
			get
			{
				//経由ファイルのロードの場合は、差分管理を使うとWWWのtextは空が入ってくる為、WWWのbyteで良い
				if (null != www && null != www.bytes)
				{
					return www.bytes;
				}

                // Without www bytes, the byte cache is rebuilt from the whole pool on every read.
                loadBytesDeployment();

				// Returns the first value in enumeration order, or null when the pool gave no
				// items.
				foreach (KeyValuePair<string, Byte[]> item in m_textAssetsByte)
				{
					return item.Value;
				}
				return null;
			}
		}
		/// <summary>
		/// byte[]を結果でキャッシュ、または取得します.
		/// ※注意されたし.
		/// ※WWAが処理中の場合は、WWAのbytesから取得する為、結果は同じ.
		/// 指定なしで返すキャッシュは最初の要素を返します.
		/// </summary>
		/// <param name="name">バイト配列化したいテキストアセットの名称指定ない時はnull／or Empty</param>
		/// <returns>成功時 byte[] 失敗時は null</returns>
        public Byte[] getBytesFromName(String name)
        {
            // The cache is used only after a deployment call has filled it.
            return getTextAssetsFromName(name, m_textAssetsByte, t => t.bytes);
        }
        /// <summary>
		/// byte[]を結果でキャッシュ、または取得します.
		/// ※注意されたし.
		/// ※WWAが処理中の場合は、WWAのbytesから取得する為、結果は同じ.
		/// </summary>
		public void loadBytesDeployment()
        {
            // 全TextAssetを検索します.
            m_textAssetsByte = new Dictionary<string, Byte[]>();
            // Each pool item must be a TextAsset; item names become keys, so a repeated name makes
            // Dictionary.Add throw.
            if (assetPool != null)
            {
                foreach (cAssetPoolItem item in assetPool)
                {
                    m_textAssetsByte.Add(item.name, (item.obj as TextAsset).bytes);
                }
            }
        }
		/// <summary>
		/// text文字列を結果でキャッシュ、または取得します.
		/// ※注意されたし.
		/// ※WWAが処理中の場合は、WWAのtextから取得する為、結果は同じ.
		/// </summary>
		public void loadTextDeployment()
        {
            // 全TextAssetを検索します.
            m_textAssetsString = new Dictionary<string, string>();
            // Same rules as loadBytesDeployment: items must be TextAssets, and a repeated name
            // makes Add throw.
            if (assetPool != null)
            {
                foreach (cAssetPoolItem item in assetPool)
                {
                    m_textAssetsString.Add(item.name, (item.obj as TextAsset).text);
                }
            }
        }
		/// <summary>
		/// loadTextAsset.text.
		/// ※注意されたし.
		/// ※WWAが処理中の場合は、WWAのtextから取得する為、結果は同じ.
		/// 文字列を結果でキャッシュ、または取得します.
		/// 指定なしで返すキャッシュは最初の要素を返します.
		/// </summary>
		public String loadText
		{
			get
			{
				if (null != www && null != www.text)
				{
					return www.text;
				}

                // As with loadBytes, the text cache is rebuilt from the pool on each read when www
                // has no text.
                loadTextDeployment();

				foreach (KeyValuePair<string, string> item in m_textAssetsString)
				{
					return item.Value;
				}
				return null;
			}
		}
		/// <summary>
		/// 文字列を結果でキャッシュ、または取得します.
		/// 指定なしで返すキャッシュは最初の要素を返します.
		/// </summary>
		/// <param name="name">テキストアセットの名称指定ない時はnull／or Empty</param>
		/// <returns>文字列</returns>
		public String getTextFromName(String name)
		{
			return getTextAssetsFromName(name, m_textAssetsString, t => t.text);
		}
		/// <summary> 登録cAssetが内蔵する、cAssetPoolを取得 </summary>
		public cAssetPool assetPool { get { return loader != null ? loader.assetPool : null; } }
		/// <summary>
		/// 読み込まれたAssetBundleを開放します.
		/// </summary>
		/// <param name="unloadAllLoadedObjects">
		/// Load されたアセットの全インスタンスをメモリから削除するかどうか.
		/// true：Load された全てのアセットは削除され、CPU/メモリバッファ上からアンロードされる
		/// false：インスタンス化されているアセットのみ削除され、Load された生のデータはメモリ内に残り、CPU/メモリバッファ上からはアンロードされない
		/// 次回からは、既にインスタンス化されているアセットした分を使用し再度インスタンス化は行いません.
		/// 再度インスタンス化した時は…
		/// 【Asset Bundleのcompressionがsettingsの場合】
		/// →プレハブは要インスタンス化.
		/// →テキストアセット、およびsetting内のBundled Preの場合物理ファイル存在時は、物理ファイルを開き直しメモリに再ロードし即使用可能.
		/// 【Asset Bundleのcompressionがchankの場合】
		/// →読み込みから開始される(取得済み分が消えています).
		/// </param>
		public void unloadAssetBundle(bool unloadAllLoadedObjects)
		{
			// Dependencies are released first, each through its reference-counted unload; the list
			// is then dropped, so a second call does nothing for them.
			if (m_dependenciesAssetBundle != null)
			{
				foreach (cAssetBundle obj in m_dependenciesAssetBundle)
				{
					obj.unload(unloadAllLoadedObjects);
				}
				m_dependenciesAssetBundle.Clear();
				m_dependenciesAssetBundle = null;
			}

			if (www != null)
			{
				// www is released and cleared so later calls skip it.
				www.unload(unloadAllLoadedObjects);
				www = null;
			}
		}
		/// <summary>
		/// 読み込まれたAssetBundleを開放します(参照カウンタ管理).
		/// 参照カウンタを減少し、ゼロになった場合はアセットをアンロードし管理オブジェクトから登録を解除します.
		/// </summary>
		public void unload(bool unloadAllLoadedObjects = false)
		{
			// Calls the base release directly; this class's release calls unload, so calling it
			// here would recurse.
			if (base.release() > 0)
			{
				return;
			}
			// Runs only once the count reaches zero: the borrowed pool reference is given back,
			// then bundles and loader are released, and the manager forgets this instance.
			m_loadObject = null;
			if (m_refAssetPool != null)
			{
				m_refAssetPool.release();
				m_refAssetPool = null;
			}

			unloadAssetBundle(unloadAllLoadedObjects);
			releaseAssetLoader();

			// When no manager instance exists, the removal is skipped.
			if (cAssetBundleManager.getInstance() != null) { cAssetBundleManager.getInstance().removeAssetBundleList(this); }
		}
		/// <summary>
		/// 参照カウンタを増加します.
		/// 参照カウンタが 1 なった場合は、アセットバンドルを管理オブジェクトに登録します.
		/// </summary>
		/// <returns>参照カウンタ</returns>
		public override int addReference()
		{
			int ret = base.addReference();
			// Only the step from 0 to 1 registers, so repeated addReference calls do not add the
			// instance to the manager list again.
			if (1 == ret)
			{
				cAssetBundleManager.getInstance().addAssetBundleList(this);
			}
			return ret;
		}
		/// <summary>
		/// unload() を呼び出し参照カウンタを減少します.
		/// </summary>
		/// <returns>参照カウンタ</returns>
		public override int release()
		{
			// Release goes through unload so the zero-count cleanup always runs; the count after
			// the decrement is returned.
			this.unload();
			return referenceCount;
		}
		/// <summary> ローダーを生成します。 </summary>
		/// <param name="type">読み込みタイプ</param>
		/// <param name="path">パス</param>
		private void createLoader(eLoadType type, string path)
		{
			// An existing loader is released before it is replaced.
			if (loader != null)
			{
				releaseAssetLoader();
			}
			// The array position equals the numeric eLoadType value, so the factory order and the
			// enum must stay in step.
			loader = LoaderFactory[(Int32)type].Invoke(this, path, type);
		}

		/// <summary> ローダー複数解放 </summary>
		private void releaseAssetLoader()
		{
			if (loader != null)
			{
				loader.release();
				loader = null;
			}
		}

		/// <summary>
		/// 非同期読み込みコルーチン.
		/// </summary>
		/// <returns>IEnumerator</returns>
		public IEnumerator loadAsync()
		{
			// Serializes bundle requests; each exit below unlocks this section, either at ExitLoop
			// or just before the error dialog.
			yield return cCriticalSectionManager.lockSection(eCriticalSection.AssetBundleRequest, true, "cAssetBundle.LoadAsync() ..." + loader.path);

			// Updateでyield回すと重いので
			var slicer = cYieldSlicer.globalSlicer;

			Boolean isErrorDialog = false;

			// && binds tighter than ||: download when an ABT record exists outside editor mode
			// with downloads enabled, or whenever the loader reads a manifest; otherwise take the
			// resource path.
			if (loader.ABTManifest != null
				&& !mng.editorMode
				&& cAssetBundleUtility.isDownloadUsed()
				|| loader.isManifest)
			{

				aLoadHandler downloadHandler = null;
				// Waits one frame at a time while the manager already lists DownloadHanderLimit
				// (4) handlers.
				while (mng.loadHandlerList.Count >= DownloadHanderLimit)
				{
					yield return null;
				}

				// Yields a frame only when the global slicer asks for one, spreading the work over
				// several frames.
				if (slicer.isYieldReturn)
				{
					yield return null;
				}

				// A handler already running for the same bundle name can be shared instead of
				// downloading again.
				var adh = mng.loadHandlerList.Find(x => CSString.isSameDiscrimination(x.determineName, loader.abname));

				if (adh != null)
				{
					// The running handler is awaited first, whatever its type.
					while (!adh.isDone)
					{
						yield return null;
					}
					if (slicer.isYieldReturn)
					{
						yield return null;
					}
					if (adh.assetLoader != null)
					{
						// Sharing needs the same loader type, or the Directory and Dependencies
						// pair, which count as compatible in either order.
						if (adh.assetLoader.type == loader.type ||
							(adh.assetLoader.type == eLoadType.Dependencies && loader.type == eLoadType.Directory) ||
							(adh.assetLoader.type == eLoadType.Directory && loader.type == eLoadType.Dependencies))
						{
							downloadHandler = adh;
							// This reference is given back by downloadHandler.release() further
							// down.
							downloadHandler.addReference();
						}
					}
					if (slicer.isYieldReturn)
					{
						yield return null;
					}
				}

				if (slicer.isYieldReturn)
				{
					yield return null;
				}

				if (downloadHandler == null)
				{
					// The handler type comes from the ABT record, defaulting to DlcOnMemory. Manifests
					// override it by whether they are DLC or built-in. LoadHanderFactory is
					// indexed by the enum value.
					var handertype = loader.ABTManifest == null ? eLoadHandlerType.DlcOnMemory
						: loader.ABTManifest.loadhandlerType;

					if (loader.isManifest)
					{
						handertype = loader.isManifestOfDLC ? eLoadHandlerType.DlcOnMemory : eLoadHandlerType.StreamingAssets;
					}

					downloadHandler = LoadHanderFactory[(Int32)handertype].Invoke(loader);
					if (slicer.isYieldReturn)
					{
						yield return null;
					}

					// Only a new handler gets this instance's flags.
					downloadHandler.downloadOnly = m_downloadOnly;
					downloadHandler.background = m_background;

					loader.determineName = determineName.Trim('/');
					downloadHandler.addReference();
					// Naming the handler after the bundle lets later requests for the same bundle
					// find and share it in the lookup above.
					downloadHandler.determineName = loader.abname;
					if (slicer.isYieldReturn)
					{
						yield return null;
					}

					// On failure the url is still recorded, the handler is released, and the jump
					// skips updateAssetData.
					if (!downloadHandler.initialize())
					{
						url = downloadHandler.url;
						downloadHandler.release();
						downloadHandler = null;
						goto ExitLoop;
					}
					if (slicer.isYieldReturn)
					{
						yield return null;
					}

					// The lambda lets the handler read permanently at its current value while
					// downloading.
					yield return downloadHandler.loadAsync(() => permanently);
					if (slicer.isYieldReturn)
					{
						yield return null;
					}

					try
					{
						// A null www is allowed here; the flag is copied only when one exists.
						www = downloadHandler.www;
						if (www != null)
						{
							// 持続化している場合は激しく長くお付き合いを続けていくのでPermanentlyセットしているよ
							www.permanently = m_permanently;
						}

						m_dependenciesAssetBundle = downloadHandler.dependenciesAssetBundle;
					}
					catch (Exception)
					{
						isErrorDialog = true;
					}

					if (isErrorDialog)
					{
						// yield break bypasses ExitLoop, so the section is unlocked here before
						// the dialog, and the listener is aborted after it.
						cErrorHandler errorDialog = new cErrorHandler(eDialogMode.Invalid);
						cCriticalSectionManager.unlockSection(eCriticalSection.AssetBundleRequest);
						yield return errorDialog.ErrorDialog();
                        cAustin.getInstance().getListner().abort();
						yield break;
					}
				}
				else
				{
					try
					{
						www = downloadHandler.www;
						// A shared handler's www takes an extra reference for this instance; a
						// null www throws here and leads to the error dialog.
						www.addReference();

						m_dependenciesAssetBundle = downloadHandler.dependenciesAssetBundle;
					}
					catch (Exception)
					{
						isErrorDialog = true;
					}
					if (isErrorDialog)
					{
						cErrorHandler errorDialog = new cErrorHandler(eDialogMode.Invalid);
						cCriticalSectionManager.unlockSection(eCriticalSection.AssetBundleRequest);
						yield return errorDialog.ErrorDialog();
                        cAustin.getInstance().getListner().abort();
						yield break;
					}
				}
				url = downloadHandler.url;

				try
				{
					// Setting determineName can throw when the loader was released during the
					// download; the bundle and handler are then released and the rest is skipped.
					loader.determineName = determineName.Trim('/');
				}
				catch (Exception)
				{
					cDebug.LogWarning("cAssetBundle.ReleaseAssetLoader:During data reading, it was called the release procedure! : " + url);
					unloadAssetBundle(false);
					downloadHandler.release();
					goto ExitLoop;
				}

				// 解放などが行われた場合アセットが解放されているのでここでお終いアセットの割り当てとか処理行らないよ
				if (loader.isNoLoadAsset || downloadHandler.abort)
				{
					// A loader that loads no assets, or an aborted handler, stops here without
					// assigning assets.
					downloadHandler.release();
					downloadHandler = null;
					goto ExitLoop;
				}

				// Assets are read from www before the handler reference is given back.
				yield return loader.loadAssetAsync(www);
				downloadHandler.release();
				downloadHandler = null;
			}
			else
			{
				try
				{
					// On the resource path the load runs synchronously, then waits one frame.
					loader.determineName = determineName.Trim('/');
					loader.loadAssetFromResource();
				}
				catch (Exception)
				{
					cDebug.LogWarning("cAssetBundle.ReleaseAssetLoader:During data reading, it was called the release procedure! : " + url);
					goto ExitLoop;
				}
				yield return null;
			}

			// Every goto ExitLoop skips this, so loadManifest stays null after a failed or aborted
			// load.
			updateAssetData();


ExitLoop:

            isLoading = false;

            // Lets the next bundle request in; isLoading was cleared just before, which releases
            // keepWaiting and the ticket waits.
            cCriticalSectionManager.unlockSection(eCriticalSection.AssetBundleRequest);
		}

		private void updateAssetData()
		{
			if (loader == null)
			{
				return;
			}
			// Only manifest loads copy a result out; bundle data stays in the loader's pool.
			switch (loader.dataType)
			{
			case eLoadDataType.AssetBundle:
				break;
			case eLoadDataType.Manifest:
				loadManifest = loader.manifest;
				break;
			}
		}

		private IEnumerator loadAssetPreProcessAsync(String[] prefabNames, Action<string[]> loadNameCallback)
		{
			var loadNames = m_LoadAssetPreProcessAsync_loadNamesList;
			loadNames.Clear();

			// A loader that denies added loads ends without calling back, so the caller's
			// loadNames stays null and nothing is loaded.
			if (!loader.isAddLoadEnabled)
			{
				cDebug.LogError("Load Asset Process:deny type = " + loader.type);
				yield break;
			}

			// With a borrowed pool, lookups search the binder's pool.
			cAssetPool pool = m_refAssetPool != null ? m_refAssetPool : loader.assetPool;

			foreach (var prefabName in prefabNames)
			{
				// Names missing from the pool are collected for loading; names already found are
				// not loaded again.
				cAssetPoolItem data = pool.find(x => CSString.isSameDiscrimination(prefabName, x.name));

				if (data == null)
				{
					loadNames.Add(prefabName);
				}
				else if (m_refAssetPool != null && loader.assetPool.find(x => CSString.isSameDiscrimination(prefabName, x.name)) == null)
				{
					// 他アセットプールの要素を共有する為に自身アセットプールにも登録.
					loader.assetPool.addItem(data, prefabName);
					// Found only in the borrowed pool: the item is also added to this instance's
					// pool, and its count is raised for the new holder.
					data.addReference();
				}
			}

			// When nothing is missing, the callback is not called; e.g. asking for "a" and "b"
			// with both pooled leaves loadNames null.
			if (0 == loadNames.Count)
			{
				yield break;
			}

            // The callback receives a copy, so clearing the list in a later run does not affect
            // it.
            loadNameCallback(loadNames.ToArray());
		}

		private IEnumerator _loadAssetAsyncPrecheck(int myCount, Action<bool> okCallback)
		{
			// In download mode a missing www means the bundle is not loaded yet, so load() starts
			// it and this ticket waits until loading ends and it is at the queue head.
			if (null != loader && loader.ABTManifest != null && !mng.editorMode && cAssetBundleUtility.isDownloadUsed() && null == www)
			{
				// ウェブ接続でマネイフェストを取得出来てなきゃそもそもほげほげ.
				load();
				while (isLoading || m_LoadAssetAsyncQueue.Peek() != myCount)
				{
					yield return null;
				}
			}
			// loader becomes null if the bundle was unloaded meanwhile; false sends the caller to
			// EXIT.
			if (null == loader)
			{
				cDebug.LogWarning("cAssetBundle.ReleaseAssetLoader:During data reading, it was called the release procedure! : " + url);
				okCallback(false);
				yield break;
			}

			okCallback(true);
		}

		private IEnumerator _loadAssetAsync(Int32 myCount, params string[] prefabNames)
		{
			// An empty queue means no ticket was taken, so there is nothing to wait on or dequeue.
			if (m_LoadAssetAsyncQueue.Count == 0)
			{
				cDebug.LogException(new UnityException("_LoadAssetAsync: fatal error!"));
				yield break;
			}
			// Waits for any bundle load and for every earlier ticket; e.g. ticket 2 runs once 0
			// and 1 have been dequeued.
			while (isLoading || m_LoadAssetAsyncQueue.Peek() != myCount)
			{
				yield return null;
			}

			string[] loadNames = null;

			// ここからぷちぷちアセットの読み込み
			var ok = false;
			yield return _loadAssetAsyncPrecheck(myCount, a => ok = a);
			if (!ok)
			{
				goto EXIT;
			}

			if (prefabNames == null)
			{
				prefabNames = loader.getAllPrefabNames(www);
			}

			yield return loadAssetPreProcessAsync(prefabNames, x => loadNames = x);

			// Checked again after the pre-pass in case a load started meanwhile.
			while (isLoading || m_LoadAssetAsyncQueue.Peek() != myCount)
			{
				yield return null;
			}

			if (loadNames == null)
			{
				// Nothing to load: the ticket is dequeued and updateAssetData is skipped.
				m_LoadAssetAsyncQueue.Dequeue();
				yield break;
			}

            if (loader != null && loader.ABTManifest != null
               && !mng.editorMode
               && cAssetBundleUtility.isDownloadUsed())
			{
				// The precheck runs again in case the bundle was released during the pre-pass.
				yield return _loadAssetAsyncPrecheck(myCount, a => ok = a);
				if (!ok)
				{
					goto EXIT;
				}

				yield return loader.loadAssetsAsync(www, loadNames);
			}
			else
			{
                if (null == loader)
                {
                    // With no loader only a warning is logged, and EXIT still runs.
                    cDebug.LogWarning("cAssetBundle.ReleaseAssetLoader:During data reading, it was called the release procedure! : " + url);
                }
                else
                {
					yield return loader.loadAssetsFromResource(loadNames);
                }
			}

		EXIT:
			updateAssetData();

			// Dequeuing this ticket lets the next waiting one run.
			m_LoadAssetAsyncQueue.Dequeue();
		}

		public void loadAssetAsync(params string[] prefabNames)
		{
			// Takes the current counter as the ticket, enqueues it and increments; e.g. counter 5
			// gives ticket 5 and leaves 6.
			var count = m_loadingAssetsCounter;
			m_LoadAssetAsyncQueue.Enqueue(m_loadingAssetsCounter++);
			// The queue entry exists before the coroutine starts, so isLoadingAssets is true at
			// once.
			cCoroutineManager.startCoroutine(_loadAssetAsync(count, prefabNames));
		}

		public void load()
		{
			// Set before the coroutine starts, so keepWaiting and the ticket waits see the load
			// from this call on.
			isLoading = true;
			cCoroutineManager.startCoroutine(loadAsync());
		}
	}
}
