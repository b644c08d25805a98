/*
 * Loader for one asset inside a bundle. The constructor splits path into the bundle path and the
 * asset file name, derives the bundle name, and adds "_" plus the hash when an ABT manifest is
 * found. loadAssetAsync loads just that file through the batch loader. loadAssetFromResource loads
 * path from Resources and pools it under its file name.
 */
using System.Collections;
using System.IO;
using TallaVio.AUSTIN.Network;
using UnityEngine;

namespace TallaVio.AUSTIN.AssetBundle.Loader
{
	public sealed class cLoaderTypeSingleObject : aLoaderTypeAssets
	{
		public cLoaderTypeSingleObject(cAssetBundle assetBundle, string path, eLoadType type) : base(assetBundle, path, type)
		{
			string temp;
			assetbundle_path = cAssetBundleUtility.getAssetBundleFilePath(path, out temp);
			filename = temp;
			m_abname = cAssetBundleUtility.getAssetBundleFileNameOnApply(assetbundle_path);
			ABTManifest = mng.getABTManifest(m_abname, eAssetBundleManifestGetMode.AssetBundleName);
			if (ABTManifest != null)
			{
				m_abname += "_" + ABTManifest.hash;
			}
			dataType = eLoadDataType.AssetBundle;
			isNoLoadAsset = false;
		}

		public override IEnumerator loadAssetAsync(cWWW www)
		{
			// Returns the batch loader's enumerator directly, so the caller runs it.
			return loadAssetsAsync(www, filename);
		}

		public override void loadAssetFromResource()
		{
			var obj = aLoader.resourcesLoad<Object>(path);
			var _filename = Path.GetFileName(path);
			RegistAssetPool(obj, _filename);
		}
	}
}
