/*
 * Keeps one player's run state: money, turn, the unit roster, parties built from that roster, six
 * facility objects, difficulty unlock flags and the ad reward counter. Employed units and audition
 * candidates share one list and are told apart by isEmploy, and parties are rebuilt from each
 * employed unit's party and order index. Facilities stay null until SetFacility has run for each
 * id, and CreateAuditionUnits and the invest methods read them, so that setup must come first.
 * Facility objects are replaced, not edited, when a level changes. OpenNextDiff and StartInvest
 * write save data through the game manager's param manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/**
 * cPlayer - プレイヤー情報
 */

namespace King.Common
{
	public class cPlayer
	{
		//! 全加入可能ユニット数
		private const int TOTAL_UNIT_LIST_MAX = 40;

		//! 登録可能ユニット数
		public const int UNIT_LIST_MAX = 20;

		//! 一時保存可能数
		private const int AUDITION_LIST_MAX = 5;


		/// <summary>
		/// Holds both employed units and unemployed audition candidates; isEmploy separates them.
		/// </summary>
		private List<cUnit> m_UnitList = new List<cUnit>();

		private int m_Turn;

		private int m_Money;

		private int m_RewardCount;

		/// <summary>
		/// Null until CreateUnitParty first runs; GetUnitParty builds it on demand.
		/// </summary>
		private cUnitParty[] m_PartyList;

		private int[] m_FacilityLv = new int[ (int)eFacilityID.Max ];

#region 施設

		/// <summary>
		/// Each facility field is null until SetFacility runs for its id.
		/// </summary>
		private cMarket m_Market;

		private cWeaponShop m_WeaponShop;

		private cArmorShop m_ArmorShop;

		private cWarriorTraining m_WarriorTraining;

		private cMagicianTraining m_MagicianTraining;

		private cPriestTraining m_PriestTraining;
#endregion

		private int m_AdsRewardCount;	//! 広告視聴による追加報酬の数

		private int m_StageDiff;		//! ステージ難易度

		private bool m_IsNewDiff;		//! new判定

		/// <summary>
		/// Holds one flag per eDiff value; OpenNextDiff indexes it at StageDiff + 1.
		/// </summary>
		private bool[] m_IsOpenDiff = new bool[ System.Enum.GetValues(typeof(eDiff)).Length ];	//! 開放する難易度

		private bool[] m_IsShowTuto = new bool[ System.Enum.GetValues(typeof(eTutorialType)).Length ];	//! チュートリアル再生判定

		private bool m_IsFastForward;	//! 倍速設定

		private bool m_IsShow_Prologue;
		private bool m_IsShow_FirstPrologue;

		public cPlayer()
		{
			m_Money = 0;
			// Same default as SetRewardCount.
			m_RewardCount = 3;

			List<cUnit> copy = new List<cUnit>();

			m_AdsRewardCount = 0;
		}

		public int Turn{ get{ return m_Turn; } set{ m_Turn = value; } }
		public int Money{ get{ return m_Money; } }
		//! 戦闘中の勝利時の報酬画面で選択できるユニットの数
		public int RewardCount{ get { return m_RewardCount; } }

		public cMarket Market{ get{ return m_Market; } }
		public cWeaponShop WeaponShop{ get { return m_WeaponShop; } }
		public cArmorShop ArmorShop{ get{ return m_ArmorShop; } }
		public cWarriorTraining WarriorTraining{ get{ return m_WarriorTraining; } }
		public cMagicianTraining MagicianTraining{ get{ return m_MagicianTraining; } }
		public cPriestTraining PriestTraining{ get{ return m_PriestTraining; } }


		public bool BombTicket
		{
			// Holding a ticket just means the ad reward count is above zero.
			get{ return AdsRewardCount > 0; }
			set{
				if( value )
				{
					// Setting true raises the count to 1 only from zero, so a higher count is
					// kept. Setting false zeroes it.
					if( AdsRewardCount == 0 )
					{
						AdsRewardCount = 1;
					}
				}
				else
				{
					AdsRewardCount = 0;
				}
			}
		}


		//! 広告視聴による追加報酬の数
		public int AdsRewardCount { get { return m_AdsRewardCount; } set { m_AdsRewardCount = value; } }

		//! 広告視聴による追加報酬の金額
		public int AdsRewardMoney
		{
			get
			{
				// Looks up the table row for the current ad reward count and picks its column by
				// difficulty: Easy uses _money, Normal uses _moneyVH and Hard uses _moneyEH. A
				// missing row or any other difficulty gives 0.
				mbParamManager paramManager = mbGameManager.getInstance().ParamManager;
				cAdsRewardData data = paramManager.GetAdsRewardData( (uint)AdsRewardCount );
				if( data == null ){ return 0; }

				eDiff diff = (eDiff)StageDiff;
				switch( diff )
				{
				case eDiff.Easy:
					return data._money;
				case eDiff.Normal:
					return data._moneyVH;
				case eDiff.Hard:
					return data._moneyEH;
				default:
					return 0;
				}
			}
		}// * property end.


		//! ステージ難易度
		public int StageDiff{ get{ return m_StageDiff; } set{ m_StageDiff = value; } }

		//! オープン済みの難易度
		public bool[] IsOpenDiff{ get{ return m_IsOpenDiff; } set{ m_IsOpenDiff = value; } }

		public bool IsNewDiff{ get{ return m_IsNewDiff; } set{ m_IsNewDiff = value; } }

		//! 次回の難易度を開放
		public void OpenNextDiff()
		{
			// The new flag is cleared on every call and set again only when this call unlocks a
			// difficulty for the first time.
			m_IsNewDiff = false;

			// Difficulty 0 and the last eDiff value unlock nothing, and for the rest StageDiff + 1
			// stays within the enum's value count. With StageDiff 1, flag 2 is set, and IsNewDiff
			// becomes true only if flag 2 was false before.
			if( m_StageDiff != 0 && m_StageDiff < System.Enum.GetValues(typeof(eDiff)).Length - 1 )
			{
				m_IsNewDiff = ! m_IsOpenDiff[ m_StageDiff + 1 ];
				m_IsOpenDiff[ m_StageDiff + 1 ] = true;
			}
			//! リセット
			m_StageDiff = 0;
			
			// The selection has already been reset to 0 when this save runs, in both branches.
			mbGameManager.getInstance().ParamManager.SaveData.Save();
		}// * method end.

		//! チュートリアル再生判定用
		public bool[] IsShowTuto{ get{ return m_IsShowTuto; } set{ m_IsShowTuto = value; } }

		//! 倍速設定
		public bool IsFastForward{ get{ return m_IsFastForward; } set{ m_IsFastForward = value; } }

		public bool IsShow_Prologue{ get { return m_IsShow_Prologue; } set{ m_IsShow_Prologue = value; } }
		public bool IsShow_FirstPrologue{ get { return m_IsShow_FirstPrologue; } set{ m_IsShow_FirstPrologue = value; } }

		//! 現在登録されているユニットの一覧を取得(冒険者含)
		public List<cUnit> GetUnitListAll()
		{
			// Returns the internal list itself, so adding or removing through it changes the
			// roster.
			return m_UnitList;
		}

		//! 現在登録されているユニットの一覧を取得
		public List<cUnit> GetUnitList( bool is_audition = false )
		{
			// FindAll builds a new list on each call. The default returns employed units, and true
			// returns the candidates.
			if( is_audition )
				return m_UnitList.FindAll( x=>!x.isEmploy );
			else
				return m_UnitList.FindAll( x=>x.isEmploy );
		}

		//! ユニットの各パーティーに所属するユニット一覧を作成
		public void CreateUnitParty()
		{
			// Each call starts from empty parties with IDs 0 to PARTY_MAX - 1, so a unit that has
			// left a slot does not linger there.
			m_PartyList = null;
			m_PartyList = new cUnitParty[ cUnitParty.PARTY_MAX ];
			for( int i = 0; i < m_PartyList.Length; ++ i ) { m_PartyList[ i ] = new cUnitParty(); m_PartyList[ i ].ID = ( uint )i; }

			List<cUnit> unit_list = GetUnitList();
			for( int i = 0; i < unit_list.Count; ++ i )
			{
				int party_idx = unit_list[ i ].PartyIndex;
				int order_idx = unit_list[ i ].OrderIndex;
				// An index of -1 means unassigned. Any other index must fall within PARTY_MAX and
				// the party's slot array, and if two units share a slot, the later one in the list
				// wins.
				if( party_idx == -1 || order_idx == -1 ) { continue; }
				else{ m_PartyList[ party_idx ].m_UnitList[ order_idx ] = unit_list[ i ]; }
			}
		}// * method end.

		//! 指定番目のパーティーを取得
		//! re_create : 更新をかけるかフラグ
		public cUnitParty GetUnitParty( int index, bool re_create = false )
		{
			// re_create forces a rebuild. An out-of-range index returns null even after the build.
			if( re_create || m_PartyList == null ) { CreateUnitParty(); }

			if( index < 0 || cUnitParty.PARTY_MAX <= index ) { return null; }
			return m_PartyList[ index ];
		}// * method end.
		
		//! 資金を変動させる
		public void AddMoney( int value )
		{
			m_Money += value;
			// Money never drops below 0; for example, 100 plus -150 leaves 0.
			if( m_Money < 0 ){ m_Money = 0; }
		}

		//! ターンを追加
		public void AddTurn()
		{
			m_Turn ++;
		}

		//! ユニットを新規追加
		//! NOTE : 生成されたユニットはそのままでは未雇用状態
		public void AddUnit( cUnit unit )
		{
			// No roster limit is checked here.
			m_UnitList.Add( unit );
		}

		//! ユニットを雇用
		public void EmployUnit( cUnit unit, bool is_employ, bool pay_cost = true )
		{
			//! お金が足りない時はそもそも無理なので、探索続行
			if( is_employ && pay_cost && pay_cost )
			{
				// Only hiring with pay_cost set charges money. When money is short it returns
				// before SetEmploy, so the unit stays as it was. Dismissing never refunds.
				if ( Money < unit.EmployCost() ) { return; }
				AddMoney( -unit.EmployCost() );
			}

			unit.SetEmploy( is_employ );
		}// * method end.

		//! ユニットを削除
		public void RemoveUnit( cUnit remove_unit )
		{
			// Matches by reference, and if the unit is absent nothing is removed. Parties are
			// rebuilt so the removed unit drops out of them.
			cUnit unit = m_UnitList.Find( x=>x == remove_unit );			
			m_UnitList.Remove( unit );
			CreateUnitParty();
		}

		//! 現在取得できる冒険者の数を返す
		public int GetUnitRemainCount()
		{
			// Counts only employed units, so candidates take no room. The result goes negative if
			// more than UNIT_LIST_MAX units are employed.
			return UNIT_LIST_MAX - GetUnitList().Count;
		}

		//! 冒険者を追加する
		public void CreateAuditionUnits()
		{
			// Earlier candidates are discarded before AUDITION_LIST_MAX new ones are drawn.
			m_UnitList.RemoveAll( x=>!x.isEmploy );

			for( int i = 0; i < AUDITION_LIST_MAX; ++ i )
			{
				cUnitData unit_data = null;
				// The draw repeats until the param manager returns a unit data row for the chosen
				// job and level.
				while( unit_data == null )
				{
					//! 職業ランダムorその時々で
					int job_random = UnityEngine.Random.Range( 1, 4 );
					// job_random is 1, 2 or 3, because Random.Range with int bounds excludes the
					// max. A job that matches none of the cases below keeps this range of 1 to 1.
					int table_lv_min = 1;
					int table_lv_max = 1;
					switch ( (eUnitJob)job_random )
					{
					case eUnitJob.Warrior:
						// The three training facilities must already be set, since their level
						// ranges are read here.
						table_lv_min = m_WarriorTraining.EmployMinLevel;
						table_lv_max = m_WarriorTraining.EmployMaxLevel;
						break;
					case eUnitJob.Magician:
						table_lv_min = m_MagicianTraining.EmployMinLevel;
						table_lv_max = m_MagicianTraining.EmployMaxLevel;
						break;
					case eUnitJob.Priest:
						table_lv_min = m_PriestTraining.EmployMinLevel;
						table_lv_max = m_PriestTraining.EmployMaxLevel;
						break;
					default:
						break;
					}
					//! 各トレーニング施設の指定から、レベルを取得
					int lv = UnityEngine.Random.Range( table_lv_min, table_lv_max + 1 );
					unit_data = mbGameManager.getInstance().ParamManager.GetUnitData( (eUnitJob)job_random, lv );
				}

				cUnit unit = new cUnit( unit_data );

				// Equipment rank is half the shop level rounded up: level 3 gives 1.5, so 2, and
				// level 4 gives 2.
				double wpd_lv = Math.Ceiling( m_WeaponShop.Level / 2.0f );
				double ard_lv = Math.Ceiling( m_ArmorShop.Level / 2.0f );
				unit.EquipRandomWeapon( (int)wpd_lv );
				unit.EquipRandomArmor( (int)ard_lv );

				m_UnitList.Add( unit );
			}
		}// * method end.

		//! 報酬として資金を与える処理
		public bool GiveReward( int value )
		{
			// Deducts value from money. If that would go below 0, it returns false and leaves
			// money unchanged, as with money 50 and a value of 80.
			if( m_Money - value < 0 ) { return false; }
			m_Money -= value;
			return true;
		}

		//! 勝利報酬で獲得できるユニットの数を設定
		public void SetRewardCount( int value = 3 )
		{
			m_RewardCount = value;
		}

		//! 広告視聴数のリセット
		public void resetAdsRewardCount()
		{
			// A count above 0 is cut back to 1 through the BombTicket setter, so 3 becomes 1. A
			// count of 0 stays 0.
			if( BombTicket )
			{
				AdsRewardCount = 0;
				BombTicket = true;
			}
			else
			{
				AdsRewardCount = 0;
			}
		}

		//! 広告報酬が受け取れるか判定
		public bool isGetableAdsReward()
		{
			// With no ads watched yet this returns true without a table lookup. After that it
			// needs a positive amount for the current count and difficulty.
			if( AdsRewardCount == 0 )
			{
				return true;
			}

			return AdsRewardMoney > 0;
		}// * method end.

		//! 広告視聴結果の反映
		public void addAdsReward()
		{
			// The amount is read before the count rises, so it comes from the row for the current
			// count.
			AddMoney( AdsRewardMoney );
			AdsRewardCount++;
		}

		//! 各種トレーニング施設の取得
		public cFacilityBase GetFacility( eFacilityID id )
		{
			// Returns null for an unknown id or for a facility that has not been set yet.
			switch( id )
			{
			case eFacilityID.Market:
				return m_Market;
			case eFacilityID.WeaponShop:
				return m_WeaponShop;
			case eFacilityID.ArmorShop:
				return m_ArmorShop;
			case eFacilityID.WarriorTraining:
				return m_WarriorTraining;
			case eFacilityID.MagicianTraining:
				return m_MagicianTraining;
			case eFacilityID.PriestTraining:
				return m_PriestTraining;
			default:
				return null;
			}
		}// * method end.

		//! 研究開始を宣言
		public void StartInvest( eFacilityID id )
		{
			cFacilityBase facility = GetFacility( id );
			// The facility must exist, since its cost is read directly.
			int cost = facility.InvestCost;

			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
			// Money is checked and charged on the param manager's player, which need not be this
			// instance. With too little money nothing changes and nothing is saved.
			if( paramMgr.Player.Money >= cost )
			{
				facility.isExecInvest = true;	//! 研究開始
				paramMgr.Player.AddMoney( -cost );	//! 研究開始時に支払い

				paramMgr.SaveData.SaveInvest();	//! いのちだいじに
			}
		}// * method end.

		//! 研究完了を宣言
		public void FinishInvest( eFacilityID id )
		{
			cFacilityBase facility = GetFacility( id );
			// Does nothing unless an investment is running.
			if( facility.isExecInvest == false ) { return; }
			// Below LEVEL_MAX the facility is rebuilt one level higher with investing cleared. At
			// LEVEL_MAX nothing changes and isExecInvest stays true.
			int lv = facility.Level;
			int cost = facility.InvestCost;

			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;

			//! 施設レベル最大値確認
			if( facility.Level < cFacilityBase.LEVEL_MAX )
			{
				SetFacility( id, lv + 1, false );
			}
		}// * method end.

		//! 施設のパラメータを再設定
		public void SetFacility( eFacilityID id, int level, bool is_exec_invest )
		{
			// Unknown ids are ignored.
			switch( id )
			{
			case eFacilityID.Market:
				SetMarket( level, is_exec_invest );
				break;
			case eFacilityID.WeaponShop:
				SetWeaponShop( level, is_exec_invest );
				break;
			case eFacilityID.ArmorShop:
				SetArmorShop( level, is_exec_invest );
				break;
			case eFacilityID.WarriorTraining:
				SetWarriorTraining( level, is_exec_invest );
				break;
			case eFacilityID.MagicianTraining:
				SetMagicianTraining( level, is_exec_invest );
				break;
			case eFacilityID.PriestTraining:
				SetPriestTraining( level, is_exec_invest );
				break;
			default:
				break;
			}
		}// * method end.

		//! 市場の設定
		private void SetMarket( int level, bool is_exec_invest)
		{
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
			// The table must hold a row for this level. A new object replaces the old one, so
			// references taken earlier through Market or GetFacility keep the old values.
			cMarketData table = paramMgr.GetMarketData( level );
			m_Market = new cMarket( level, is_exec_invest, table._investcost, table._taxrevenue );
		}// * method end.

		//! 武器屋の施設設定
		private void SetWeaponShop( int level, bool is_exec_invest)
		{
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
			// Weapon and armor shops take only the cost from their table; CreateAuditionUnits
			// derives the equipment rank from their level.
			cWeaponShopData table = paramMgr.GetWeaponShopData( level );
			m_WeaponShop = new cWeaponShop( level, is_exec_invest, table._investcost );
		}// * method end.

		//! 防具屋の施設設定
		private void SetArmorShop( int level, bool is_exec_invest )
		{
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
			cArmorShopData table = paramMgr.GetArmorShopData( level );
			m_ArmorShop = new cArmorShop( level, is_exec_invest, table._investcost );
		}// * method end.

		//! 戦闘訓練施設の設定
		private void SetWarriorTraining( int level, bool is_exec_invest )
		{
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
			// Training facilities also take experience and the level range that
			// CreateAuditionUnits draws candidate levels from.
			cWarriorTrainingData table = paramMgr.GetWarriorTrainingData( level );
			m_WarriorTraining = new cWarriorTraining( level, is_exec_invest, table._investcost, table._exp, table._level_min, table._level_max );
		}// * method end.

		//! 魔術師トレーニング施設の設定
		private void SetMagicianTraining( int level, bool is_exec_invest )
		{
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
			cMagicianTrainingData table = paramMgr.GetMagicianTrainingData( level );
			m_MagicianTraining = new cMagicianTraining( level, is_exec_invest, table._investcost, table._exp, table._level_min, table._level_max );
		}// * method end.

		//! 神聖術トレーニング施設の設定
		private void SetPriestTraining( int level, bool is_exec_invest )
		{
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
			cPriestTrainingData table = paramMgr.GetPriestTrainingData( level );
			m_PriestTraining = new cPriestTraining( level, is_exec_invest, table._investcost, table._exp, table._level_min, table._level_max );
		}// * method end.
	}// * class end.
}// * namespace end.
