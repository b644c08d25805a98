using King;

namespace TallaVio.AUSTIN.Network
{
	// ダイアログ表示タイプ
	public enum eDialogMode : int
	{
		/// <summary>
		/// Usually is 0, so it is the default; Invalid is 3.
		/// </summary>
		Usually,	// 中断
		DataBroken,	// データ損傷復帰用
		StrageAvailableShortage,	// 空き容量不足
		Invalid,	// 無効
		NetworkNowSituation	// 通信状況
	}
}
