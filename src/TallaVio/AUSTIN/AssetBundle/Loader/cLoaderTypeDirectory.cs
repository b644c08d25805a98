/*
 * Loader for a whole directory bundle. The bundle name comes from the trimmed path and gains "_"
 * plus the hash when an ABT manifest is found, e.g. "ui" with hash "h1" becomes "ui_h1".
 */
namespace TallaVio.AUSTIN.AssetBundle.Loader
{
	public sealed class cLoaderTypeDirectory : aLoaderTypeAssets
	{
		public cLoaderTypeDirectory(cAssetBundle assetBundle, string path, eLoadType type) : base(assetBundle, path, type)
		{
			assetbundle_path = path;
			m_abname = cAssetBundleUtility.getAssetBundleFileNameOnApply(assetbundle_path.Trim('/'));
			ABTManifest = mng.getABTManifest(m_abname, eAssetBundleManifestGetMode.AssetBundleName);
			if (ABTManifest != null)
			{
				m_abname += "_" + ABTManifest.hash;
			}
			dataType = eLoadDataType.AssetBundle;
			isNoLoadAsset = true;
		}
	}
}
