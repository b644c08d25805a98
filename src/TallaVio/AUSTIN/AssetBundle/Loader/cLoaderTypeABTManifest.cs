/*
 * Loader for an ABT manifest file. Its name is the trimmed path, its data is taken as raw bytes
 * rather than a bundle, and loadAssetAsync does nothing.
 */
using System.Collections;
using TallaVio.AUSTIN.Network;
using UnityEngine;

namespace TallaVio.AUSTIN.AssetBundle.Loader
{
	public sealed class cLoaderTypeABTManifest : aLoader
	{
		public cLoaderTypeABTManifest(cAssetBundle assetBundle, string path, eLoadType type) : base(assetBundle, path, type)
		{
			assetbundle_path = path.Trim('/');
			m_abname = assetbundle_path;
			dataType = eLoadDataType.NoneAssetBundle;
			isNoLoadAsset = false;
			isManifest = true;
		}

		public override IEnumerator loadAssetAsync(cWWW www)
		{
			yield break;
		}
	}
}
