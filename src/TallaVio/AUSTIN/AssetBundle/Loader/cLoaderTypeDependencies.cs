/*
 * Loader for a bundle pulled in as a dependency. Its name is the trimmed path, its ABT manifest is
 * found by the part before the first underscore, and it is flagged isNoLoadAsset.
 */
namespace TallaVio.AUSTIN.AssetBundle.Loader
{
	public sealed class cLoaderTypeDependencies : aLoader
	{
		public cLoaderTypeDependencies(cAssetBundle assetBundle, string path, eLoadType type) : base(assetBundle, path, type)
		{
			assetbundle_path = path.Trim('/');
			m_abname = assetbundle_path;
			ABTManifest = mng.getABTManifest(m_abname.Split('_')[0], eAssetBundleManifestGetMode.AssetBundleName);
			dataType = eLoadDataType.AssetBundle;
			isNoLoadAsset = true;
		}
	}
}
