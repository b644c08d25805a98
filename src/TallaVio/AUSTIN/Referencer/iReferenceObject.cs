namespace TallaVio.AUSTIN.Referencer
{
	// 参照カウント付オブジェクト・インターフェース
	internal interface iReferenceObject
	{
		// プロパティ
		// 参照数の取得
		int referenceCount { get; }
		// 決定名の取得及び設定
		string determineName { get; set; }


		// メソッド
		// オブジェクトを参照する
		int addReference();
		// オブジェクトの参照を解除する
		int release();
	};

}
