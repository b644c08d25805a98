/*
 * Acts as the single registry for asset bundle loading. The constructor publishes the first
 * instance through getInstance, and bundles, binders, WWW objects, load handlers and pools add and
 * remove themselves from its lists, each change raising wantRepaint. initialize or initializeDLC
 * must run as a coroutine before manifest lookups. Outside editor mode, it loads the Unity
 * AssetBundleManifest and an ABT file whose fixed-size records are indexed in a flat list and in
 * 16 buckets keyed by the first hex character of each name. load requests check binders, then
 * cached bundles, before creating a new bundle.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.Assertions;
using System.IO;


// extension method
using TallaVio.AUSTIN.ExtensionMethod;

using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.Referencer;
using TallaVio.AUSTIN.AssetBundle.LoadHandler;
using TallaVio.AUSTIN.Coroutine;
using TallaVio.AUSTIN.Network;

namespace TallaVio.AUSTIN.AssetBundle
{
	/// <summary>
	/// アセットバンドル管理クラスです
	/// </summary>
	public sealed class cAssetBundleManager : iDisposable
	{
		private List<cABTManifest> m_ABTManifestList;
		/// <summary>
		/// Bucket i holds the manifests whose name starts with the hex digit of value i; buckets
		/// are created in initialize and set to null in dispose.
		/// </summary>
		private List<cABTManifest>[] m_ABTManifestListHex = new List<cABTManifest>[ABTManifestListHex];
		private const int ABTManifestListHex = 16;

		public cAssetBundleManager( bool _editormode )
		{
			editorMode = _editormode;
			// editorMode is already assigned when a second construction is detected, but that
			// object is never registered and its list properties stay null.
			if ( g_instance != null )
			{
				cDebug.LogException( new Exception( "cResourceManager が二重生成されました" ) );
				return;
			}
			g_instance = this;

			assetBundleList = new List<cAssetBundle>();
			assetBundleBinderList = new List<cAssetBundleBinder>();
			wwwList = new List<cWWW>();
			loadHandlerList = new List<aLoadHandler>();
			assetPoolList = new List<cAssetPool>();
			assetPoolItemList = new List<cAssetPoolItem>();
		}

		/// <summary>
		/// アセットバンドル一覧
		/// </summary>
		public List<cAssetBundle> assetBundleList { get; private set; }

		/// <summary>
		/// アセットバンドルバインダー一覧
		/// </summary>
		public List<cAssetBundleBinder> assetBundleBinderList { get; private set; }

		/// <summary>
		/// WWW一覧
		/// </summary>
		public List<cWWW> wwwList { get; private set; }

		/// <summary>
		/// ロードハンドラ一覧
		/// </summary>
		public List<aLoadHandler> loadHandlerList { get; private set; }

		/// <summary>
		/// cAssetPool 一覧
		/// </summary>
		public List<cAssetPool> assetPoolList { get; private set; }

		/// <summary>
		/// cAssetPoolItem 一覧
		/// </summary>
		public List<cAssetPoolItem> assetPoolItemList { get; private set; }

		public event Action wantRepaint;

		/// <summary>
		/// 再描画を要求します
		/// </summary>
		public void callRepaint()
		{
			// Every add or remove method below calls this, so subscribers are notified on each
			// list change.
			if ( wantRepaint != null ) wantRepaint();
		}

		public bool isInitialize { get; private set; }

		public AssetBundleManifest manifest { get; private set; }

		private static cAssetBundleManager g_instance = null;

		///<summary>
		///アセットバンドルマネージャ取得
		///</summary>
		public static cAssetBundleManager getInstance() { return g_instance; }

		/// <summary>
		/// エディタからか
		/// </summary>
		public bool editorMode { get; private set; }

		/// <summary>
		/// wwwを使用する
		/// </summary>
		public bool editorDownloadUsedMode { get { return !editorMode; } }

		/// <summary>
		/// ABTファイルリスト取得
		/// </summary>
		/// <returns></returns>
		public List<cABTManifest> getABTManifestList()
		{
			return m_ABTManifestList;
		}

		/// <summary>
		/// ABTファイルを取得
		/// </summary>
		/// <param name="name"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		public cABTManifest getABTManifest( string name, eAssetBundleManifestGetMode mode = eAssetBundleManifestGetMode.AssetBundleName )
		{
			// Returns null before initialize has built the list (always in editor mode) and after
			// dispose.
			if ( m_ABTManifestList == null ) return null;
			if ( name == String.Empty ) return null;

			switch ( mode )
			{
				// A prefab path is reduced to its directory first, so "dir/sub/prefab" resolves to
				// the hashed file name of "dir/sub".
				case eAssetBundleManifestGetMode.PrefabName:
					// filename to directoryname
					string directory = Path.GetDirectoryName( name );
					name = cAssetBundleUtility.getAssetBundleFileNameOnApply( directory );
					break;
				case eAssetBundleManifestGetMode.DirectoryName:
					name = cAssetBundleUtility.getAssetBundleFileNameOnApply( name );
					break;
			}
			try
			{
				// The first character chooses the bucket, for example a name starting with 'b'
				// searches bucket 11. A character outside 0-9 and a-f gives -1, the array access
				// throws, the catch logs it, and null is returned.
				List<cABTManifest> list = m_ABTManifestListHex[decToHexChar( name[0] )];
				if ( list == null ) return null;
				return list.Find( x => x.name == name );
			}
			catch ( Exception e )
			{
				cDebug.LogException( e );
			}
			return null;
		}

		/// <summary>
		/// インスタンスを解放中かどうか
		/// </summary>
		public bool disposed { get; private set; }

		public void dispose()
		{
			// A second call does nothing, because disposed is already true.
			if ( disposed ) return;

			wwwList.ForEach( delegate ( cWWW www )
			{
				www.unloadForcibly( false );
			} );

			if ( m_ABTManifestList != null )
			{
				m_ABTManifestList.Clear();
				m_ABTManifestList = null;
			}
			for ( int i = 0; i < ABTManifestListHex; i++ )
			{
				if ( m_ABTManifestListHex[i] != null )
				{
					m_ABTManifestListHex[i].Clear();
					m_ABTManifestListHex[i] = null;
				}
			}

			// After this, getInstance returns null, which is why the release methods elsewhere
			// check the instance before unregistering.
			isInitialize = false;

			// instance
			g_instance = null;
			disposed = true;
		}

		/// <summary>
		/// Maps one hex digit of either case to 0-15, for example '7' to 7 and 'C' or 'c' to 12;
		/// any other character gives -1.
		/// </summary>
		private int decToHexChar( char c )
		{
			if ( '0' <= c && c <= '9' )
				return c - '0';
			switch ( c )
			{
				case 'A':
				case 'a':
					return 10;
				case 'B':
				case 'b':
					return 11;
				case 'C':
				case 'c':
					return 12;
				case 'D':
				case 'd':
					return 13;
				case 'E':
				case 'e':
					return 14;
				case 'F':
				case 'f':
					return 15;
			}
			return -1;
		}

		/// <summary>
		/// マニフェストファイル取得
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private IEnumerator loadManifest( eLoadType type )
		{
			// Manifest load types never take the cache path in load, so this always gets a freshly
			// loaded bundle. The bundle is unloaded with false once its manifest has been read.
			cAssetBundle ab = load( cDefine.ASSET_BUNDLE_FOLDER.Trim( '/' ), type );
			yield return ab;
			manifest = ab.loadManifest;

			ab.unload( false );
		}

		/// <summary>
		/// ABTファイル取得
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private IEnumerator loadABTManifest( eLoadType type )
		{
			cAssetBundle ab = load( cDefine.ASSET_BUNDLE_TOTAL_MANIFEST_FILE_NAME, type );
			yield return ab;
			byte[] bytes = ab.loadBytes;
			// The byte block is read as consecutive records of decodeDataSize bytes, so records
			// start at offsets 0, size, 2*size and so on. Records whose decoded name is empty are
			// skipped.
			for ( int i = 0; i < bytes.Length; )
			{
				int size = cABTManifest.decodeDataSize;
				byte[] addByte = new byte[size];
				System.Array.Copy( bytes, i, addByte, 0, size );

				cABTManifest manifest = new cABTManifest( addByte );
				if ( manifest.name != String.Empty )
				{
					m_ABTManifestList.Add( manifest );
					// This relies on initialize having created all 16 buckets before this
					// coroutine runs.
					m_ABTManifestListHex[decToHexChar( manifest.name[0] )].Add( manifest );
				}
				i += size;
			}

			ab.unload( false );
		}

		///<summary>
		///初期化処理
		///</summary>
		public IEnumerator initialize()
		{
			return initialize( false );
		}

		///<summary>
		///初期化処理
		///</summary>
		public IEnumerator initializeDLC()
		{
			return initialize( true );
		}


		///<summary>
		///初期化処理
		///</summary>
		private IEnumerator initialize( bool isDLC )
		{
			// Stays false while the manifests load, so callers can poll it; editor mode skips
			// loading and sets it true at once.
			isInitialize = false;

			if ( !editorMode )
			{
				m_ABTManifestList = new List<cABTManifest>();
				for ( int i = 0; i < ABTManifestListHex; i++ )
				{
					m_ABTManifestListHex[i] = new List<cABTManifest>();
				}

				// マニフェストファイル取得用のコルーチンを読む
				ArrayList corList = new ArrayList();

				// manifest
				cCoroutine.pool( loadManifest( isDLC ? eLoadType.ManifestDLC : eLoadType.Manifest ), corList );

				// download
				cCoroutine.pool( loadABTManifest( isDLC ? eLoadType.ABTManifestDLC : eLoadType.ABTManifest ), corList );

				// Both loaders are stepped together each frame until cCoroutine.run reports that
				// none remain.
				while ( cCoroutine.run( corList ) )
				{
					yield return null;
				}
				corList = null;
			}

			isInitialize = true;
		}



		///<summary>
		///アセットバンドルのロードをリクエストします。
		///</summary>
		///<returns>The load.</returns>
		///<param name="path">Path.</param>
		///<param name="type">Load type.</param>
		///<param name="NotAffectedBinder">Is not affected binder.</param>
		///<param name="downloadOnly">Download only.</param>
		///<param name="background">Background.</param>
		///<remarks>
		///<para>リソースを使用前に、必ず使用事前にリクエストしてください。</para>
		///</remarks>
		private cAssetBundle load( string path, eLoadType type, bool NotAffectedBinder = false, bool downloadOnly = false, bool background = false )
		{
			// Resolution order is a binder match first (unless NotAffectedBinder), then a cached
			// bundle, then a new load; only the cache hit adds a reference here.
			cAssetBundle ret = null;

			// not sharded
			if ( !NotAffectedBinder )
			{
				//マルチアセットバンドルの場合
				if ( type == eLoadType.SingleObject )
				{
					// For example, "dir/sub/item" looks for a binder named "dir/sub" and builds a
					// child bundle for "item" from that binder's bundle.
					string dirPath = Path.GetDirectoryName( path );
					string filename = Path.GetFileName( path );

					cAssetBundleBinder abb = assetBundleBinderList.Find( x => x.determineName.isSameDiscrimination( dirPath ) );
					if ( abb != null )
					{
						ret = new cAssetBundle( abb.assetBundle, filename, path, type, downloadOnly, background );
						if ( ret.loadObject == null ) ret.load();
						return ret;
					}
				}

				//単一アセットバンドルの場合
				if ( type == eLoadType.Directory )
				{
					cAssetBundleBinder abb = assetBundleBinderList.Find( x => x.determineName.isSameDiscrimination( path ) );
					if ( abb != null )
					{
						ret = new cAssetBundle( abb.assetBundle, path, type );
						return ret;
					}
				}
			}

			// マニフェストファイルの場合、キャッシュが帰ってくると困る
			if ( cAssetBundle.LoadType_Manifest.FindIndex( x => x == type ) < 0 )
			{
				cAssetBundle cache = assetBundleList.Find( x => x.determineName.isSameDiscrimination( path ) );
				if ( cache != null )
				{
					cache.addReference();
					return cache;
				}
			}

			ret = new cAssetBundle( path, type, downloadOnly, background );
			ret.load();
			return ret;
		}

		private cAssetBundleBinder makeBinder( Action<cAssetBundleBinder> loadExcecutionCallback, string dirPath, params string[] prefabNames )
		{
			// The default callback starts the binder's coroutine load; a caller-supplied callback
			// replaces that step.
			if ( loadExcecutionCallback == null ) loadExcecutionCallback = delegate ( cAssetBundleBinder abb ) { abb.load( dirPath, prefabNames ); };

			try
			{
				cAssetBundleBinder abb = null;
				// The prefab names become a bracketed CSV, which serves as the binder's
				// determinePrefabName for matching.
				string constructName = "[" + prefabNames.ToStringCsv() + "]";

				cAssetBundleBinder cache = assetBundleBinderList.Find( x => x.determineName.isSameDiscrimination( dirPath ) );
				if ( cache != null )
				{
					//判別名が一緒かどうか
					if ( constructName == cache.determinePrefabName )
					{
						cache.addReference();
						return cache;
					}
					abb = new cAssetBundleBinder( constructName, cache );
				}
				else
				{
					abb = new cAssetBundleBinder( constructName );
				}
				loadExcecutionCallback( abb );
				return abb;
			}
			catch ( Exception e )
			{
				// Any exception is logged, and null is returned to the caller instead of a binder.
				cDebug.LogException( e );
			}
			return null;
		}

		public void checkResourceLeek()
		{
		}

		/// <summary>
		/// アセットバンドルの追加
		/// </summary>
		/// <param name="ab"></param>
		public void addAssetBundleList( cAssetBundle ab )
		{
			assetBundleList.Add( ab );
			callRepaint();
		}

		/// <summary>
		/// アセットバンドルの削除
		/// </summary>
		/// <param name="ab"></param>
		public void removeAssetBundleList( cAssetBundle ab )
		{
			assetBundleList.Remove( ab );
			callRepaint();
		}

		/// <summary>
		/// アセットバンドルバインダー追加
		/// </summary>
		/// <param name="abb"></param>
		public void addAssetBundleBinderList( cAssetBundleBinder abb )
		{
			assetBundleBinderList.Add( abb );
			callRepaint();
		}

		/// <summary>
		/// アセットバンドルバインダー削除
		/// </summary>
		/// <param name="abb"></param>
		public void removeAssetBundleBinderList( cAssetBundleBinder abb )
		{
			assetBundleBinderList.Remove( abb );
			callRepaint();
		}

		/// <summary>
		/// WWW追加
		/// </summary>
		/// <param name="www"></param>
		public void addWWWList( cWWW www )
		{
			wwwList.Add( www );
			callRepaint();
		}

		/// <summary>
		/// WWW削除
		/// </summary>
		/// <param name="www"></param>
		public void removeWWWList( cWWW www )
		{
			wwwList.Remove( www );
			callRepaint();
		}

		/// <summary>
		/// ロードハンドラ追加
		/// </summary>
		/// <param name="handler"></param>
		public void addDownloadHandlerList( aLoadHandler handler )
		{
			loadHandlerList.Add( handler );
			callRepaint();
		}

		/// <summary>
		/// ロードハンドラ削除
		/// </summary>
		/// <param name="handler"></param>
		public void removeDownloadHanlderList( aLoadHandler handler )
		{
			loadHandlerList.Remove( handler );
			callRepaint();
		}

		/// <summary>
		/// AssetPool 追加
		/// </summary>
		/// <param name="ap"></param>
		public void addAssetPoolList( cAssetPool ap )
		{
			assetPoolList.Add( ap );
			callRepaint();
		}

		/// <summary>
		/// AssetPool 削除
		/// </summary>
		/// <param name="ap"></param>
		public void removeAssetPoolList( cAssetPool ap )
		{
			assetPoolList.Remove( ap );
			callRepaint();
		}

		/// <summary>
		/// AssetPoolItem 追加
		/// </summary>
		/// <param name="api"></param>
		public void addAssetPoolItemList( cAssetPoolItem api )
		{
			assetPoolItemList.Add( api );
			callRepaint();
		}

		/// <summary>
		/// AssetPoolItem 削除
		/// </summary>
		/// <param name="api"></param>
		public void removeAssetPoolItemList( cAssetPoolItem api )
		{
			assetPoolItemList.Remove( api );
			callRepaint();
		}

		///<summary>
		///アセットバンドルのロードをリクエストします。
		///</summary>
		///<returns>The load.</returns>
		///<param name="path">Path.</param>
		public cAssetBundle load( string path, bool NotAffectedBinder = false )
		{
			return load( path, eLoadType.SingleObject, NotAffectedBinder );
		}

		/// <summary>
		/// ディレクトリ単位のアセットバンドルをロードする
		/// </summary>
		/// <param name="path"></param>
		/// <param name="assets"></param>
		/// <returns></returns>
		public cAssetBundle loadDirectory( string path, params string[] assets )
		{
			// non reference count
			cAssetBundle ab = load( path, eLoadType.Directory );

			// Asset loading starts only when names are given; the bundle is returned without
			// waiting for it.
			if ( assets.Length > 0 ) ab.loadAssetAsync( assets );
			return ab;
		}


		///<summary>
		///ディレクトリ単位のアセットバンドルをロードする(LocalStorage へダウンロード)
		///</summary>
		///<returns>The download.</returns>
		public cAssetBundle download( string path, bool background = false )
		{
			// Uses the Directory load type with downloadOnly set, and passes background through.
			return load( path, eLoadType.Directory, false, true, background );
		}

		///<summary>
		///<para>ディレクトリ単位のアセットバンドルをロードする</para>
		///</summary>
		public cAssetBundleBinder loadBinder( string dirPath, params string[] prefabNames )
		{
			return makeBinder( null, dirPath, prefabNames );
		}

		#region エレベーターメソッド

		/// <summary>
		/// 通常解放
		/// </summary>
		public void flushAssetPool()
		{
			// Each pool's flush removes only items with no references left. Additive pools keep
			// such items until their lifespan has run out.
			assetPoolList.ForEach( delegate ( cAssetPool x )
			{
				x.flush();
			} );
		}

		/// <summary>
		/// 強制解放
		/// </summary>
		public void flushForceAssetPool()
		{
			// Forcing skips the lifespan check, so additive pools also drop every unreferenced
			// item.
			assetPoolList.ForEach( x => x.flush( true ) );
		}

		#endregion //エレベーターメソッド
	}
}
