/*
 * Classifies loaded data as an AssetBundle, a Manifest or anything else, valued 0 to 2.
 */
namespace TallaVio.AUSTIN.AssetBundle.Loader
{
    // ダウンロードコントローラ中のAssetBundleデータのタイプ
    public enum eLoadDataType : int
    {
        AssetBundle,            // AssetBundle
        Manifest,               // Manifest
        NoneAssetBundle,        // AssetBundle以外
    }
}
