/*
 * Enumerates effect and shot kinds, both numbered from 0 with Max as the count: 22 effects, 7
 * shots.
 */
namespace King.UI
{
	// エフェクト種別
	public enum eEffKind : int
	{
		Hit = 0,
		Lose,
		Beam,
		Call,
		BossAura,
		BossLose,
		Meteor,
		Meteor02,
		Meteor03,
		Attack,
		Attack02,
		Attack03,
		EnemyAttack02,
		EnemyAttack03,
		Heal,
		Heal02,
		Heal03,
		GodBeam,
		BarrierBlue,
		BarrierYellow,
		BarrierGreen,
		BarrierRed,
		Max,
	}

	// 弾の種別
	public enum eShotKind : int
	{
		PhysicalShot = 0,
		Magic1Shot,
		Magic1Shot_s,
		Magic1Shot_m,
		Magic1Shot_l,
		Magic2Shot,
		HealShot,
		Max,
	}
}
