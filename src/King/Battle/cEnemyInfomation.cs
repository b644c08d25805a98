/*
 * Holds one enemy's battle stats and spawn conditions as Inspector-editable fields, plus two
 * values Unity does not serialize: whether the enemy has entered the battle and its table of
 * battle talk data, reached through the isEntry and BattleTalkTable properties.
 */
using UnityEngine;
using King.Common;

namespace King.Battle
{
	[System.Serializable]
	public class cEnemyInfomation
	{
		//エネミーのID
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーID")]
		public uint m_ID ;
		//エネミーの職種
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーの職種")]
		public King.Common.eEnemyType m_Job ;
		//Max時のエネミーの体力
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("Max時のエネミーの体力")]
		public int m_MaxHP ;
		//エネミーの体力
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーの体力")]
		public int m_HP ;
		//エネミーの腕力
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーの腕力")]
		public int m_ATK ;
		//エネミーの知力
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーの知力")]
		public int m_INT ;
		//エネミーの走力
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーの走力（100で1m）")]
		public int m_SPD ;
		//エネミーの機敏（行動速度）
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーの機敏（行動速度）")]
		public int m_AGL ;
		//エネミーの範囲（攻撃範囲）
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーの範囲（攻撃範囲）")]
		public int m_Range ;
		//エネミーの射程（間合い）
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーの射程（間合い）")]
		public int m_Interval ;
		//エネミーのノックバック
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("エネミーのノックバック（%）")]
		public int m_DownRate ;
		//バトル開始何秒後に出現するか
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("バトル開始何秒後に出現するか")]
		public int m_EntryTime ;
		//何体討伐したら出現するか
		[UnityEngine.SerializeField][UnityEngine.TooltipAttribute("何体討伐したら出現するか")]
		public int m_EntryKillCount ;

		/// <summary>
		/// Private and without SerializeField, so Unity leaves it out of serialization; it starts
		/// false and changes only through isEntry.
		/// </summary>
		private bool				m_IsEntry;


		/// <summary>
		/// Also kept out of serialization, so it is null until BattleTalkTable is assigned.
		/// </summary>
		private cBattleTalkData[] m_BattleTalkTable;
	
		public cEnemyInfomation()
		{
		}
	
		public bool isEntry
		{
			set{ m_IsEntry = value; }
			get{ return m_IsEntry; }
		}
	
		public cBattleTalkData[] BattleTalkTable
		{
			set
			{
				// The setter keeps the array reference it is given, so changes to that array show
				// through the getter.
				m_BattleTalkTable = value;
			}
			get{ return m_BattleTalkTable; }
		}
	}
}
