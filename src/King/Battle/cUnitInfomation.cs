/*
 * Serializable record of one hero's stats and equipment, edited in the inspector with a tooltip
 * per field. cMyActorParams.initialize copies MaxHP, HP, ATK, INT, SPD, AGL, Range, Interval and
 * DownRate into an actor's params; name, ID, level, job, weapon, armor and isMan are not read
 * there.
 */
using UnityEngine;
using King.Common;

namespace King.Battle
{
	/// <summary>
	/// Lets Unity show and save this record inside a component's fields.
	/// </summary>
	[System.Serializable]
	public class cUnitInfomation
	{
		#region 勇者情報
		[SerializeField]
		[TooltipAttribute( "勇者名" )]
		public string		m_Name;										// キャラクター名

		[SerializeField]
		[TooltipAttribute( "勇者ID" )]
		public uint			m_ID									= 0;		// 勇者ID

		[SerializeField]
		[TooltipAttribute( "勇者のレベル" )]
		public int			m_Level									= 0;		// レベル

		[SerializeField]
		[TooltipAttribute( "勇者の職種" )]
		public eUnitJob		m_Job;										// 職種

		[SerializeField]
		[TooltipAttribute( "Max時の勇者の体力" )]
		public int			m_MaxHP									= 0;		// Max体力

		[SerializeField]
		[TooltipAttribute( "勇者の体力" )]
		public int			m_HP									= 0;		// 体力

		[SerializeField]
		[TooltipAttribute( "勇者の腕力" )]
		public int			m_ATK									= 0; 		// 腕力

		[SerializeField]
		[TooltipAttribute( "勇者の知力" )]
		public int			m_INT									= 0;		// 知力

		/// <summary>
		/// Its tooltip sets the scale: 100 equals 1 m.
		/// </summary>
		[SerializeField]
		[TooltipAttribute( "勇者の走力（100で1m）" )]
		public int			m_SPD									= 0;		// 走力

		[SerializeField]
		[TooltipAttribute( "勇者の機敏（行動速度）" )]
		public int			m_AGL									= 0;		// 機敏

		[SerializeField]
		[TooltipAttribute( "勇者の範囲（攻撃範囲）" )]
		public int			m_Range									= 0;		// 範囲

		[SerializeField]
		[TooltipAttribute( "勇者の射程（間合い）" )]
		public int			m_Interval								= 0;		// 射程

		/// <summary>
		/// A percentage per its tooltip; cMyActorParams compares accumulated damage against it, and
		/// 0 disables knockback.
		/// </summary>
		[SerializeField]
		[TooltipAttribute( "勇者のノックバック（%）" )]
		public int			m_DownRate								= 0;		// ノックバック

		[SerializeField]
		[TooltipAttribute( "武器ID" )]
		public uint			m_Weapon								= 0;		// 武器

		[SerializeField]
		[TooltipAttribute( "防具ID" )]
		public uint			m_Armor									= 0;		// 防具

		public bool			isMan;                                              // 性別
		#endregion
	};
}
