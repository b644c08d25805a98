/*
 * Internal layer kinds: UI is 0 and Effect is 1.
 */
namespace King
{
	// レイヤー種別
	internal enum eLayer : int
	{
		UI = 0,
		Effect,
	}
}
