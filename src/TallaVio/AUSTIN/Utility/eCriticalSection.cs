/*
 * Names three critical section kinds, valued 0 to 2.
 */
namespace TallaVio.AUSTIN.Utility
{
	// クリティカルセクション種別
	public enum eCriticalSection : int
	{
		AssetBundleRequest = 0,         // AssetBundleリクエスト
		SceneChange,                    // シーン切替
		UnloadUnusedAssets,             // 未使用アセットの解放
	}
}
