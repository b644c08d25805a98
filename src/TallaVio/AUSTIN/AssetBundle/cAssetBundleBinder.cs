/*
 * Holds one directory asset bundle and the prefab names requested from it, and acts as a
 * reference-counted yield instruction whose keepWaiting stays true until loading ends. load starts
 * loadAsync on the coroutine manager. loadAsync either builds the bundle from a base binder's
 * bundle or asks cAssetBundleManager.loadDirectory for it, then waits, names it, and takes the
 * first reference, which registers the binder in the manager's binder list. release drops a
 * reference and, at zero, unloads the bundle and unregisters the binder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TallaVio.AUSTIN.Coroutine;
using TallaVio.AUSTIN.Referencer;

namespace TallaVio.AUSTIN.AssetBundle
{
	/// <summary>
	/// AssetBundleBinder 一つのアセットバンドルを保持するクラスです
	/// </summary>
	public sealed class cAssetBundleBinder : aReferenceCustomYieldInstruction
	{
		/// <summary>
		/// When set, loadAsync builds its bundle from this binder's bundle instead of going through
		/// the manager; makeBinder passes an existing binder for the same directory whose prefab
		/// set differs.
		/// </summary>
		private readonly cAssetBundleBinder m_baseBinder;

		public cAssetBundleBinder( string _DeterminePrefabName )
		{
			determinePrefabName = _DeterminePrefabName;
			m_baseBinder = null;
		}

		public cAssetBundleBinder( string _DeterminePrefabName, cAssetBundleBinder baseBinder )
		{
			determinePrefabName = _DeterminePrefabName;
			m_baseBinder = baseBinder;
		}

		/// <summary>
		/// 判別名を取得します
		/// </summary>
		public string determinePrefabName { get; private set; }

		/// <summary>
		/// asset bundle
		/// </summary>
		public cAssetBundle assetBundle { get; private set; }

		/// <summary>
		/// YieldInstructionを使用する際にオーバーしなければいけないプロパティです。
		/// coroutineに返した場合はこのプロパティがfalseになるまで、coroutineが待機されます
		/// </summary>
		public override bool keepWaiting { get { return isLoading; } }

		/// <summary>
		/// アセットバンドルバインダー自体がロードを完了しているかどうか
		/// </summary>
		public bool isLoading
		{
			// A null bundle counts as loading, so a binder whose load has not started yet still
			// makes a coroutine wait.
			get
			{
				// not load yet.
				if ( assetBundle == null ) return true;
				return m_isLoading;
			}
		}

		private bool m_isLoading;

		/// <summary>
		/// 常駐モード管理します
		/// </summary>
		public bool permanently
		{
			// The value is also stored so that loadAsync can apply it once the bundle exists; the
			// getter returns false until then.
			set
			{
				m_permanentlyReserved = value;
				if ( assetBundle != null ) assetBundle.permanently = value;
			}
			get
			{
				if ( assetBundle == null ) return false;
				return assetBundle.permanently;
			}
		}

		private bool m_permanentlyReserved;

		public bool assetPoolAdditiveMode
		{
			// Unlike permanently, a value set before the bundle exists is not kept.
			set
			{
				if ( assetBundle != null ) assetBundle.assetPoolAdditiveMode = value;
			}
			get
			{
				if ( assetBundle == null ) return false;
				return assetBundle.assetPoolAdditiveMode;
			}
		}

		/// <summary>
		/// 非同期にアセットバンドルをロードします
		/// </summary>
		/// <param name="path"></param>
		/// <param name="prefabNames"></param>
		/// <returns></returns>
		public System.Collections.IEnumerator loadAsync( string path, params string[] prefabNames )
		{
			m_isLoading = true;

			//several asset bundles of a path
			if ( m_baseBinder != null )
			{
				// The bundle derived from the base bundle is only waited on for its assets, while
				// the manager path below also waits for the bundle itself.
				assetBundle = new cAssetBundle( m_baseBinder.assetBundle, path, eLoadType.Directory );
				assetBundle.loadAssetAsync( prefabNames );

				while ( assetBundle.isLoadingAssets )
				{
					yield return null;
				}
				determineName = path;
				// For example, path "chara/a" with determinePrefabName "[x]" gives the bundle the
				// name "chara/a_[x]", so bundles of the same directory with different prefab sets
				// stay distinct.
				assetBundle.determineName = determineName + "_" + determinePrefabName;

				addReference();
			}
			else
			{
				assetBundle = cAssetBundleManager.getInstance().loadDirectory( path, prefabNames );

				while ( assetBundle.isLoading || assetBundle.isLoadingAssets )
				{
					yield return null;
				}

				determineName = path;
				assetBundle.determineName = determineName + "_" + determinePrefabName;

				addReference();
			}
			// Only a true reservation is applied here; a reserved false leaves the bundle's
			// setting unchanged.
			if ( m_permanentlyReserved ) assetBundle.permanently = m_permanentlyReserved;

			// Cleared last, so a waiting coroutine resumes only after naming and registration are
			// done.
			m_isLoading = false;
		}

		/// <summary>
		/// コルーチンでアセットバンドルをロードします
		/// </summary>
		/// <param name="path"></param>
		/// <param name="prefabNames"></param>
		public void load( string path, params string[] prefabNames )
		{
			cCoroutineManager.startCoroutine( loadAsync( path, prefabNames ) );
		}

		/// <summary>
		/// 参照カウンタを加算
		/// </summary>
		/// <returns></returns>
		public override int addReference()
		{
			int count = base.addReference();
			// Binders join the manager list only on their first reference, which loadAsync takes
			// after loading, so lookups by determineName never see a binder that is still loading.
			if ( count == 1 ) cAssetBundleManager.getInstance().addAssetBundleBinderList( this );
			return count;
		}

		/// <summary>
		/// パス情報からハッシュ判別名に置き換えます( DebugView 用 )
		/// </summary>
		public void rewriteDetermineNameForHash()
		{
			cAssetBundleManager instance = cAssetBundleManager.getInstance();

			// DirectoryName mode hashes determineName into a bundle file name before the lookup;
			// if no manifest matches, both names stay as they are.
			cABTManifest abt = instance.getABTManifest( determineName, eAssetBundleManifestGetMode.DirectoryName );
			if ( abt == null ) return;

			// bindername
			assetBundle.determineName = determineName = abt.fileName;
		}

		///<summary>
		///<para>バインドしているアセットバンドルを含めて、参照カウンタを減算させます。</para>
		///<para>リソースのアンロードは、アンロードのタイミングで指定された手続きでリソースのアンロードを行います。</para>
		///</summary>
		public override int release()
		{
			int count = base.release();
			// At zero or below, the bundle is unloaded with false, and the binder is unregistered
			// only while a manager instance still exists.
			if ( count <= 0 )
			{
				assetBundle.unload( false );
				if ( cAssetBundleManager.getInstance() != null ) cAssetBundleManager.getInstance().removeAssetBundleBinderList( this );
			}
			return count;
		}
	}
}
