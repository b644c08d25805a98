/*
 * Runtime state of one map point. Its rewards, type, neighbours and audio and background IDs are
 * fixed at construction, and only the owner changes afterwards. isPossibleCombat decides whether
 * the point can be attacked, SetTeam changes the owner, and RandomRobbed may hand a normal point
 * not held by the enemy back to the enemy.
 */
using System;
using System.Linq;
using UnityEngine;

namespace King.Common
{
	// 戦闘のポイント
	public class cBattlePoint
	{
		// 隣接地点の最大
		public const int ADJOIN_POINT_MAX = 10;


		
		/* ===============================================
		 * メンバ.
		 =================================================*/

		uint	m_ID;					// ポイントID
		int		m_TaxRevenue;			// 支配している場合の収益.
		int 	m_Exp;					// 得られる経験値.
		int		m_Reward;				// 落とす報酬.
		eTeam	m_Team;					// 支配している国.
		int		m_RobbedRate;			// ランダムでエネミーが攻めてくる確率.
		eBattlePointType	m_BattlePointType;	// バトルのタイプ.
		/// <summary>
		/// Stored as passed in, so the caller's array is shared with this point.
		/// </summary>
		uint[]	m_AdjoinPoints;			// 隣接するステージ.
		string	m_BgmID;				// BGMのID.
		string	m_BattleBgID;			// 背景ID.

		/* ===============================================
		 * コンストラクタ.
		 =================================================*/

		// コンストラクタ
		public cBattlePoint( uint point_id,
							int tax_revenue,
							int exp,
							int reward,
							eTeam team,
							int robbed_rate,
							eBattlePointType type,
							uint[] adjoin_points,
							string bgmID,
							string battleBgID )
		{
			m_ID					= point_id;
			m_TaxRevenue			= tax_revenue;
			m_Exp 					= exp;
			m_Reward 				= reward;
			m_Team					= team;
			m_RobbedRate			= robbed_rate;
			m_BattlePointType		= type;
			m_AdjoinPoints			= adjoin_points;
			m_BgmID					= bgmID;
			m_BattleBgID			= battleBgID;
		}

		/* ===============================================
		 * メソッド.
		 =================================================*/

		// ポイントID
		public uint ID
		{
			get { return m_ID; }
		}
		// 税収
		public int TaxRevenue
		{
			get { return m_TaxRevenue; }
		}
		// 報酬金額
		public int Reward
		{
			get { return m_Reward; }
		}
		// 報酬経験値
		public int Exp
		{
			get { return m_Exp; }
		}
		// 陣営
		public eTeam Team
		{
			get { return m_Team; }
		}
		// 略奪率
		public int RobbedRate
		{
			get { return m_RobbedRate; }
		}
		public eBattlePointType BattlePointType
		{
			get{ return m_BattlePointType; }
		}
		// BGMのID
		public string BgmID
		{
			get { return m_BgmID; }
		}
		// 背景ID
		public string BattleBgID
		{
			get { return m_BattleBgID; }
		}

		// 戦闘可能か
		public bool isPossibleCombat()
		{
			// 戦闘可能か
			bool ret = false;

			// Normal points can be fought only while the enemy holds them. BossCastle points
			// follow the global open flag, and any other type can never be fought.
			if( m_BattlePointType == eBattlePointType.Normal )
			{
				ret = m_Team == eTeam.Enemy;
			}
			else if( m_BattlePointType == eBattlePointType.BossCastle )
			{
				mbParamManager paramManager = mbGameManager.getInstance().ParamManager;
				ret			= paramManager.IsOpenBossCastle;
			}

			return ret;
		}

		public void SetTeam( eTeam team )
		{
			// Max cannot be assigned as an owner; such calls are ignored.
			if( team == eTeam.Max )
			{
				// 変更できない.
				return;
			}

			// 所有地変更.
			m_Team = team;
		}

		// 略奪
		public bool RandomRobbed()
		{
			// Only normal points that the enemy does not already hold can be robbed.
			if( m_Team == eTeam.Enemy 
			 || m_BattlePointType != eBattlePointType.Normal )
			{
				// 略奪なし.
				return false;
			}

			// 略奪判定.
			int rand	= UnityEngine.Random.Range( 0, 100 );
			// Range(0, 100) gives 0 to 99, so a rate of 30 succeeds for 30 of the 100 values. A
			// rate of 0 or less never robs, and 100 or more always does.
			if( rand < m_RobbedRate )
			{
				// 略奪成功.
				m_Team = eTeam.Enemy;

				return true;
			}

			return false;
		}
	}
}
