namespace TallaVio.AUSTIN.AssetBundle
{
	// AssetBundle読み込みタイプ(読み込み種別毎のハンドラが違う）
	public enum eLoadType : int
	{
		/// <summary>
		/// Values are implicit from 0 in this order, so reordering changes any stored or cast
		/// value.
		/// </summary>
		ABTManifest = 0,                // ABTのマニフェスト
		Manifest,                       // マニフェスト
        ABTManifestDLC,                 //ABTマニフェストDLC
        ManifestDLC,                    // DLC
		SingleObject,                   // 単発
		Directory,                      // ディレクトリ
		Dependencies,                   // 依存関係
	}

	// AssetBundleロードハンドラータイプ
	public enum eLoadHandlerType : int
	{
		/// <summary>
		/// StreamingAssets is 0, so an unset handler type means StreamingAssets.
		/// </summary>
		StreamingAssets = 0,            // 同包
		DlcOnCache,                     // DLCのキャッシュ
		DlcOnStrage,                    // DLCの永続データ
		DlcOnMemory,                    // オンメモリ
	}

	// AssetBundleManifestからAssetBundleNameを得るための検索モード
	public enum eAssetBundleManifestGetMode : int
	{
		AssetBundleName = 0,            // AssetBundle名
		PrefabName,                     // Prefab名
		DirectoryName,                  // Directory名
	};
}
