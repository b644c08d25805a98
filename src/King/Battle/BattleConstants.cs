/*
 * Enumerates battle movement states and talk timings; each Max equals the count of values before
 * it.
 */
namespace King.Battle
{
	// 行動状態
	public enum eMoveState : int
	{
		None = 0,
		Dead,
		Wait,
		Walk,
		PhysicalAtk,
		MagicalAtk1,
		MagicalAtk2,
		Heal,
		HealWalk,
		KnockBack,
		Bomb,
		Max,
	}

	// 会話タイミング
	public enum eTalkTiming : int
	{
		Entry = 0,
		Appear,
		Max,
	}
}
