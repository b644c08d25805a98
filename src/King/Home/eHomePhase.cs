/*
 * Lists home screen phases from Top at 0; Max is 7.
 */
namespace King.Home
{
	// ホームのフェーズ
	public enum eHomePhase : int
	{
		Top = 0,
		UnitList,
		Audition,
		Party,
		Combat,
		City,
		Option,
		Max,
	}
}
