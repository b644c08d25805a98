/*
 * Provides static helpers for locating storage paths and managing asset bundle files. Unity
 * Application paths are copied into static fields by initialize, and each getter calls
 * initialize(false) when its field is still empty, so the first read fills them all. Asset paths
 * are turned into hashed bundle file names, files are written and deleted, and DLC files in the
 * documents and cache folders are cleaned up. Directory listings of those two folders are kept as
 * snapshots, which existsForPathCache and deleteNeedlessDLC use until initPathCache or
 * clearPathCache renews them.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.ExtensionMethod;
using TallaVio.AUSTIN.Utility;

namespace TallaVio.AUSTIN.AssetBundle
{
	public static class cAssetBundleUtility
	{
		private static string[] documentsDirectoryFilePathes = null;
		private static string[] cacheDirectoryFilePathes = null;

		private static string _dataPath = null;
		private static string _persistentDataPath = null;
		private static string _temporaryCachePath = null;
		private static string _streamingAssetsPath = null;
		/// <summary>
		/// tvOS serves as the not-yet-initialized marker that the platform getter checks.
		/// </summary>
		private static RuntimePlatform _platform = RuntimePlatform.tvOS;

		public static void initialize( bool withGetDocumentsPath = true )
		{
			_dataPath = Application.dataPath;
			_persistentDataPath = Application.persistentDataPath;
			_temporaryCachePath = Application.temporaryCachePath;
			// The streaming assets path is always built in jar URL form from dataPath, whatever
			// the platform.
			_streamingAssetsPath = "jar:file://" + Application.dataPath + "!/assets/";
			_platform = Application.platform;
			if ( Application.isPlaying )
			{
				cDebug.Log( "Austin", "dataPath=" + _dataPath );
				cDebug.Log( "Austin", "persistentDataPath=" + _persistentDataPath );
				cDebug.Log( "Austin", "temporaryCachePath=" + _temporaryCachePath );
				cDebug.Log( "Austin", "streamingAssetsPath=" + _streamingAssetsPath );
				cDebug.Log( "Austin", "platform=" + _platform );
			}
			// The getters pass false here, so lazy initialization never triggers the documents
			// path lookup.
			if ( withGetDocumentsPath ) getDocumentsPath();
		}

		/// <summary>
		/// The path to the game data folder (Read Only).
		/// </summary>
		public static string dataPath
		{
			get
			{
				if ( String.IsNullOrEmpty( _dataPath ) ) initialize( false );
				return _dataPath;
			}
		}

		/// <summary>
		/// Contains the path to a persistent data directory (Read Only).
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if ( String.IsNullOrEmpty( _persistentDataPath ) ) initialize( false );
				return _persistentDataPath;
			}
		}

		/// <summary>
		/// Contains the path to a temporary cache directory (Read Only).
		/// </summary>
		public static string temporaryCachePath
		{
			get
			{
				if ( String.IsNullOrEmpty( _temporaryCachePath ) ) initialize( false );
				return _temporaryCachePath;
			}
		}

		///<summary>
		///The platform that the application is running on (Read Only).
		///</summary>
		public static RuntimePlatform platform
		{
			get
			{
				// Whenever the cached value equals the tvOS marker, initialize runs again.
				if ( _platform == RuntimePlatform.tvOS ) initialize( false );
				return _platform;
			}
		}

		///<summary>
		///StreamingAssets path within the APK
		///</summary>
		public static string streamingAssetsPath
		{
			get
			{
				if ( String.IsNullOrEmpty( _streamingAssetsPath ) ) initialize( false );
				return _streamingAssetsPath;
			}
		}

		///<summary>
		///StreamingAssets path within the LocalAssetBundle path
		///</summary>
		public static string localAssetBundlePath
		{
			get
			{
				if ( String.IsNullOrEmpty( _streamingAssetsPath ) ) initialize( false );
				return System.IO.Path.Combine( _streamingAssetsPath, "AssetBundle" ).replaceYen();
			}
		}

		private static string g_documentsPath = String.Empty;

		///<summary>
		///DocumentsPath を取得
		///</summary>
		public static string getDocumentsPath()
		{
			// Computed once and cached; later calls return the stored string.
			if ( String.IsNullOrEmpty( g_documentsPath ) ) g_documentsPath = _getDocumentsPath();
			return g_documentsPath;
		}

		///<summary>
		///DocumentsPath を取得
		///</summary>
		private static string _getDocumentsPath()
		{
			return createDirectroyNoExists( persistentDataPath + "/" );
		}

		///<summary>
		///CachePath を取得
		///</summary>
		public static string getCachePath()
		{
			return temporaryCachePath + "/";
		}

		///<summary>
		///fileにバイト配列で書き出し
		///</summary>
		public static void writeFile( string path, byte[] bytes )
		{
			// FileMode.Create replaces any existing file at the path.
			using ( FileStream fs = new FileStream( path, FileMode.Create ) )
			{
				fs.Write( bytes, 0, bytes.Length );
			}
		}

		///<summary>
		///fileにバイト配列で書き出し(別スレッド)
		///</summary>
		public static IEnumerator writeFileAsync( string path, byte[] bytes, Action<Exception, bool> errorCallback )
		{
			// The write runs on a cThread worker. Its exception is handed to errorCallback
			// together with false.
			yield return cThread.start( () =>
			{ 
				writeFile( path, bytes );
			}, e =>
			{ 
				errorCallback( e, false );
			} );
		}

		///<summary>
		///ファイルを削除
		///</summary>
		public static void deleteFile( string path )
		{
			if ( File.Exists( path ) ) File.Delete( path );
		}

		///<summary>
		///DLCバージョン用中身アセットを含むリストを作る
		///</summary>
		public static string[] getRemoveUrls( string basename )
		{
			// These patterns are search masks, and deleteDLC passes them to Directory.GetFiles.
			// For example, basename "h" matches cache or documents files named "h_" plus anything.
			return new string[] { 
				getCachePath() + basename + "_*", 
				getDocumentsPath() + basename + "_*" };
		}

		public static string getAssetBundleFilePath( string filepath, out string filename )
		{
			cDebug.Log( "Resource", "getAssetBundleFilePath() " + filepath );
			// Both slash kinds split the path, and all parts but the last are rejoined with '/'.
			// For example, "a/b\c.ab" gives the path "a/b" and the filename "c.ab", while "c.ab"
			// alone gives an empty path.
			string[] ret = filepath.Split( new char[] { '/', '\\' } );
			string path = string.Empty;
			{
				for ( int i = 0; i < ret.Length - 1; i++ )
				{
					path += ret[i];
					if ( i < ret.Length - 2 )
						path += "/";
				}
			}
			filename = ret[ret.Length - 1];
			return path;
		}

		///<summary>
		///AssetBundle ファイル名をパスから生成
		///</summary>
		public static string getAssetBundleFileNameOnApply( string path )
		{
			// For example, "Assets/Fixdata/chara/a" becomes "chara-_-a.assetbundle" before
			// hashing. getABTManifest uses the same conversion, so it finds the records that carry
			// these hashed names.
			string fileNameBase = path.Replace( "Assets/Fixdata/", string.Empty );
			// 区切りはスラッシュ
			string fileName = fileNameBase.Replace( "/", "-_-" ) + ".assetbundle";

			var md5 = new TallaVio.AUSTIN.Security.cMd5();
			return md5.get( fileName );
		}

		/// <summary>
		/// ダウンロードじゃないかどうか
		/// </summary>
		/// <returns></returns>
		public static bool isDownloadUsed()
		{
			return true;
		}

		/// <summary>
		/// Point 開始位置
		/// </summary>
		/// <param name="DlcVersion">DLC バージョン</param>
		/// <returns></returns>
		public static string getCdnURL( string DlcVersion )
		{
			// Joins the listener's cdnUrl, the DLC version and the asset bundle folder, then
			// normalizes the separators with replaceYen and ends the result with '/'.
			return Path.Combine( Path.Combine( cAustin.getInstance().getListner().cdnUrl, DlcVersion ), cDefine.ASSET_BUNDLE_FOLDER ).replaceYen() + "/";
		}

		/// <summary>
		/// DLC 削除
		/// </summary>
		/// <param name="data_name"></param>
		public static void deleteDLC( string data_name )
		{
			string name = getAssetBundleFileNameOnApply( data_name );
			var files = getRemoveUrls( name );
			foreach ( var item in files )
			{
				string dirPath = System.IO.Path.GetDirectoryName( item );
				string filename = System.IO.Path.GetFileName( item );
				// Directory.GetFiles throws when the folder does not exist. Nothing here catches
				// that, so the exception reaches the caller.
				var ret = System.IO.Directory.GetFiles( dirPath, filename );
				foreach ( var tempPath in ret )
				{
					deleteFile( tempPath.replaceYen() );
				}
			}
		}

		/// <summary>
		/// DLCダウンロード対象パス
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="exe">拡張子</param>
		/// <returns></returns>
		public static string getDownloadDataPath( string url, string exe = ".compress" )
		{
			string filename = System.IO.Path.GetFileName( url );
			// For example, a URL ending in "/abc" maps to the cache path plus "abc.compress" with
			// the default extension.
			return getCachePath() + filename + exe;
		}

		private static string createDirectroyNoExists( string path )
		{
			return path;
		}

		public static void clearPathCache()
		{
			documentsDirectoryFilePathes = null;
			cacheDirectoryFilePathes = null;
		}

		public static void initPathCache()
		{
			// These snapshots do not follow later file changes; call this again after writing or
			// deleting files.
			documentsDirectoryFilePathes = System.IO.Directory.GetFiles( getDocumentsPath() );
			cacheDirectoryFilePathes = System.IO.Directory.GetFiles( getCachePath() );
		}

		private static System.Collections.Generic.List<string> g_deleteNeedlessDLC_needlessDLC = new System.Collections.Generic.List<string>();
		///<summary>
		/// 古いバージョンで使用していたコンパイル済アセットの破棄
		///</summary>
		public static void deleteNeedlessDLC( List<cABTManifest> DlcManifestList )
		{
			// An empty manifest list skips the scan entirely, so nothing is deleted.
			if ( DlcManifestList.Count > 0 )
			{
				// The static list is reused between calls and cleared first, so that calls do not
				// allocate a new list.
				var needlessDLC = g_deleteNeedlessDLC_needlessDLC; needlessDLC.Clear();

				if ( documentsDirectoryFilePathes == null ) initPathCache();
				foreach ( string path in documentsDirectoryFilePathes )
				{
					string filename = Path.GetFileName( path );
					int index = DlcManifestList.FindIndex( x => x.fileName == filename && x.loadhandlerType != eLoadHandlerType.DlcOnMemory );
					// hash=32bytes + '_'=1byte + hash=32bytes = 65bytes
					if ( index < 0 && filename.Length == 32 + 1 + 32 && filename[32] == '_' )
					{
						needlessDLC.Add( path );
					}
				}
				foreach ( var dlc_path in needlessDLC )
				{
					System.IO.File.Delete( dlc_path );
				}
				// The snapshot is rebuilt so that the deleted files drop out of it.
				initPathCache();
			}
		}

		/// <summary>
		/// 保持ファイルに存在するかどうか
		/// </summary>
		/// <param name="manifest"></param>
		/// <returns></returns>
		public static bool existsForPathCache( cABTManifest manifest )
		{
			// A missing documents snapshot builds both snapshots; a null manifest returns false.
			if ( documentsDirectoryFilePathes == null ) initPathCache();
			if ( manifest != null )
			{
				foreach ( var array in new string[][] { documentsDirectoryFilePathes, cacheDirectoryFilePathes } )
				{
					if ( Array.Find<string>( array, x => Path.GetFileName( x ).isSameDiscrimination( manifest.fileName ) ) != null )
					{
						return true;
					}
				}
			}
			return false;
		}

		public static void cleanCache()
		{
			// Any exception is swallowed, so one failed deletion silently skips the remaining
			// files; the same holds for the two methods below.
			try
			{
				// pre cache directory clean
				var files = Directory.GetFiles( getCachePath() );
				foreach ( var file in files )
				{
					deleteFile( file );
				}
			}
			catch { }
		}

		public static void cleanUnityCache()
		{
			try
			{
				// unity cache directory clean
				Caching.ClearCache();
			}
			catch { }
		}

		public static void cleanDocuments()
		{
			try
			{
				// documents directory clean
				var files = Directory.GetFiles( getDocumentsPath() );
				foreach ( var file in files )
				{
					deleteFile( file );
				}
			}
			catch { }
		}
	}
}
