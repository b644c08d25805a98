/*
 * Loader for a Unity AssetBundleManifest bundle. loadAssetAsync takes the AssetBundleRequest
 * critical section and loads the asset named "AssetBundleManifest" from the given www's bundle. It
 * waits frame by frame, then stores the asset in manifest, which is null if the asset is not that
 * type. Finally it releases the section.
 */
using System.Collections;
using TallaVio.AUSTIN.Network;
using TallaVio.AUSTIN.Utility;
using UnityEngine;

namespace TallaVio.AUSTIN.AssetBundle.Loader
{
	public sealed class cLoaderTypeManifest : aLoader
	{
		public cLoaderTypeManifest(cAssetBundle assetBundle, string path, eLoadType type) : base(assetBundle, path, type)
		{
			assetbundle_path = path.Trim('/');
			m_abname = assetbundle_path;
			dataType = eLoadDataType.Manifest;
			isNoLoadAsset = false;
			isManifest = true;
		}

		public override IEnumerator loadAssetAsync(cWWW www)
		{
			yield return cCriticalSectionManager.lockSection(eCriticalSection.AssetBundleRequest);
			var manifestAssetBundle = www.assetBundle;
			var request = manifestAssetBundle.LoadAssetAsync("AssetBundleManifest");
			while (!request.isDone)
			{
				yield return null;
			}
			manifest = request.asset as AssetBundleManifest;
			cCriticalSectionManager.unlockSection(eCriticalSection.AssetBundleRequest);
		}
	}
}
