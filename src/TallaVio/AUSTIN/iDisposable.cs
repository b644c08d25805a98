namespace TallaVio.AUSTIN
{
	// バッファ開放を行うユーザー・クラス・インターフェース
	internal interface iDisposable
	{
		// disposeされたらtrue
		bool disposed { get; }

		// メソッド  
		void dispose();
	}
}
