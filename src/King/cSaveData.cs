/*
 * Saves and loads the game's progress as integer entries in Unity PlayerPrefs, with each entry
 * having a default for when it has never been written. Load reads the money, turn, records,
 * difficulty and tutorial flags, units, battle point owners, facilities and the talk flag into
 * this instance's player and record objects. Save, SaveInvest and SaveRecord write the same keys
 * back from the ParamManager's objects. Per-item keys end in a three-digit index, and Load reads
 * back each list by that position. Reset and ResetAll rebuild a starting state, one by editing
 * live objects and the other by wiping every stored key.
 */
using UnityEngine;
using System.Collections.Generic;
using King.Common;
using King.Battle;

namespace King
{
	public class cSaveData
	{
		private cPlayer m_Player;
		private cRecord m_Record;
		/// <summary>
		/// Next serial number free for a new unit; Load raises it above every loaded unit's serial.
		/// </summary>
		private uint m_LastSerial_Unit;
		/// <summary>
		/// Stays null until Load builds it from the battle point data list.
		/// </summary>
		private cBattlePoint[] m_BattlePoint;

		private const string KEY_ADS_REWARD_COUNT = "AdsRewardCount";
		private const string KEY_STAGE_DIFF = "StageDiff";
		private const string KEY_OPEN_DIFF_EASY = "OpenDiffEasy";
		private const string KEY_OPEN_DIFF_NORMAL = "OpenDiffNormal";
		private const string KEY_OPEN_DIFF_HARD = "OpenDiffHard";
		/// <summary>
		/// Filled with the tutorial index without padding, so index 2 gives "ShowTuto_2", unlike
		/// the three-digit unit keys.
		/// </summary>
		private const string KEY_SHOW_TUTO = "ShowTuto_{0}";
		private const string KEY_BATTLE_EVENT_FLAG = "BattleEventFlag";
		private const string KEY_OPEN_BOSS_CASTLE = "OpenBossCastle";
		private const string KEY_IS_FAST_FORWARD = "IsFastForward";
		private const string KEY_SHOW_PROLOGUE = "ShowPrologue";
		private const string KEY_SHOW_FIRST_PROLOGUE = "ShowFirstPrologue";

		public cSaveData()
		{
			m_Player = new cPlayer();
			m_Record = new cRecord();
			m_LastSerial_Unit = 0;
			m_BattlePoint = null;
		}

		public cPlayer Player { get { return m_Player; } }
		public cRecord Record { get { return m_Record; } }
		public uint LastSerial_Unit { get { return m_LastSerial_Unit; } }
		public cBattlePoint[] BattlePoint { get { return m_BattlePoint; } }

		//=========================================================================================
		//ロード
		public void Load()
		{
			// Every read passes a default, so a missing key yields that default instead of
			// failing. The boss castle flag is written straight into ParamManager, not this
			// instance.
			mbParamManager param = mbGameManager.getInstance().ParamManager;

			//新規ゲーム判定
			bool isNewGame = (0 < PlayerPrefs.GetInt("NEWGAME", 1));

			//所持ゴールド
			int money = PlayerPrefs.GetInt("PlayerMoney", 10000);
			// Adds the stored amount, 10000 if absent, to what the player already holds rather
			// than replacing it.
			m_Player.AddMoney(money);

			//ターン数
			int turn = PlayerPrefs.GetInt("PlayerTurn", 1);
			m_Player.Turn = turn;

			//広告閲覧回数
			m_Player.AdsRewardCount = PlayerPrefs.GetInt(KEY_ADS_REWARD_COUNT);

			//早送りフラグ
			m_Player.IsFastForward = (0 != PlayerPrefs.GetInt(KEY_IS_FAST_FORWARD));

			//レコード
			for (int i = 0; i < (int)eRecord.Max; i++)
			{
				//デフォルト値
				int def;
				// Default per record index when nothing is saved: 0, 4 and 5 give 0, 1 gives 1, 3
				// gives 3, and 2 or any index above 5 gives -1. Index 3 is stored as "Record_003".
				switch (i)
				{
				case 0: def = 0; break;
				case 1: def = 1; break;
				case 3: def = 3; break;
				case 4: def = 0; break;
				case 5: def = 0; break;
				default: def = -1; break;
				}

				int rec = PlayerPrefs.GetInt(string.Format("Record_{0:000}", i), def);
				m_Record.LoadRecord((eRecord)i, rec);
			}

			//ステージの難易度
			m_Player.StageDiff = PlayerPrefs.GetInt(KEY_STAGE_DIFF, 1);

			//解放中の難易度
			for (int i = 0; i < m_Player.IsOpenDiff.Length; i++)
			{
				// Easy starts open and Normal and Hard start closed until saved; array slots other
				// than these three keep their current value.
				switch ((eDiff)i)
				{
				case eDiff.Easy: 
					m_Player.IsOpenDiff[i] = (0 < PlayerPrefs.GetInt(KEY_OPEN_DIFF_EASY, 1));
					break;
				case eDiff.Normal:
					m_Player.IsOpenDiff[i] = (0 < PlayerPrefs.GetInt(KEY_OPEN_DIFF_NORMAL, 0));
					break;
				case eDiff.Hard:
					m_Player.IsOpenDiff[i] = (0 < PlayerPrefs.GetInt(KEY_OPEN_DIFF_HARD, 0));
					break;
				default: break;
				}
			}

			//チュートリアル表示フラグ
			for (int i = 0; i < m_Player.IsShowTuto.Length; i++)
			{
				// A tutorial flag with no stored value reads as false.
				m_Player.IsShowTuto[i] = (0 < PlayerPrefs.GetInt(string.Format(KEY_SHOW_TUTO, i), 0));
			}

			//プロローグ表示済みフラグ-
			m_Player.IsShow_FirstPrologue = (0 < PlayerPrefs.GetInt(KEY_SHOW_FIRST_PROLOGUE, 0));
			m_Player.IsShow_Prologue = (0 < PlayerPrefs.GetInt(KEY_SHOW_PROLOGUE, 0));

			//-----------------------------------------------------------------------------------------
			//ユニット情報

			//=ユニット数	※リストだから要素数	※部隊含まず全部
			int unitNum = PlayerPrefs.GetInt("UnitCount", 3);

			//つかっていないシリアルナンバー
			m_LastSerial_Unit = (uint)PlayerPrefs.GetInt("LastSerial_Unit", unitNum + 1);

			//雇えるユニット数
			int rewardCnt = PlayerPrefs.GetInt("RewardCount", 3);
			m_Player.SetRewardCount(rewardCnt);

			// Tracks the highest serial loaded. After the loop the free serial becomes maxSerial +
			// 1 if it is not already larger, so a stored free serial of 5 with a unit at serial 7
			// becomes 8. With no save data, it defaults to unitNum + 1 = 4 and serials 1 to 3
			// leave it at 4.
			uint maxSerial = 0;
			// With no save data this creates 3 units with jobs 1, 2 and 3, serials 1, 2 and 3, and
			// level 1.
			for (int i = 0; i < unitNum; i++)
			{
				//必須
				int level = PlayerPrefs.GetInt(string.Format("UnitLevel_{0:000}",	i), 1);
				eUnitJob job = (eUnitJob)PlayerPrefs.GetInt(string.Format("UnitJob_{0:000}", i), (i + 1));

				//シリアルナンバー
				uint serial = (uint)PlayerPrefs.GetInt(string.Format("UnitSerial_{0:000}", i), i + 1);
				if (maxSerial < serial) maxSerial = serial;

				//ユニットレベルのデータ
				cUnitData data = param.GetUnitData(job, level);
																																																								
				// A unit with no stored experience starts at the total experience that its job and
				// level data gives.
				int exp = PlayerPrefs.GetInt(string.Format("UnitExp_{0:000}",		i), data._totalExp);
				bool isDead = (0 < PlayerPrefs.GetInt(string.Format("UnitDead_{0:000}",		i), 0));
				bool isEmploy = (0 < PlayerPrefs.GetInt(string.Format("UnitEmploy_{0:000}",	i), 0));
				bool isReward = (0 < PlayerPrefs.GetInt(string.Format("UnitReward_{0:000}",	i), 0));
				int unitMoney = PlayerPrefs.GetInt(string.Format("UnitMoney_{0:000}",	i), 0);

				//ランダムなネーム	※毎回呼ばれると問題なので、デフォルトに数値格納
				int randName = Random.Range(1, 101);
				// Random.Range with ints excludes its maximum, so randName is 1 to 100 and
				// randAmari is 1 or 2; for example 37 and 2 give a default name ID of 2037. These
				// draws happen on every load but are used only when the key is absent, so once
				// saved the stored ID wins.
				int randAmari = Random.Range(1, 3);
				uint nameID = (uint)PlayerPrefs.GetInt(string.Format("UnitName_{0:000}",	i), (randName + 1000 * randAmari));

				//ランダムな道楽
				int randHobby = Random.Range(1, 101);
				// Hobby and skill IDs likewise default to a random 1 to 100 only while unsaved.
				uint hobby = (uint)PlayerPrefs.GetInt(string.Format("UnitHobby_{0:000}",	i), randHobby);

				// 固有スキル
				int randSkill = Random.Range(1, 101);
				uint skill = (uint)PlayerPrefs.GetInt(string.Format("UnitSkill_{0:000}",	i), randSkill);

				//部隊への編成
				int partyIndex = PlayerPrefs.GetInt(string.Format("UnitPartyIndex_{0:000}", i), 0);

				//編成順
				int orderIndex = PlayerPrefs.GetInt(string.Format("UnitOrderIndex_{0:000}", i), i);

				//装備
				uint weaponId = (uint)PlayerPrefs.GetInt(string.Format("UnitWeaponID_{0:000}", i), 0);
				uint armorId = (uint)PlayerPrefs.GetInt(string.Format("UnitArmorID_{0:000}", i), 0);

				// Combat stats come from the static data for this job and level, not from
				// PlayerPrefs; only the listed per-unit fields are restored.
				cUnit unit = new cUnit(serial, job, level, exp,
					data._atk, data._int, data._hp, data._spd, data._agl,
					data._interval, data._range, data._downRate, data._revivalCost, 
					nameID, hobby,skill, partyIndex, orderIndex, isDead, isEmploy, isReward, unitMoney,
					weaponId, armorId);

				// ゲーム開始時に全員の装備品をランダムに生成して装備
				if(isNewGame)
				{
					// Runs only while NEWGAME is absent or positive. Save writes it as 0, so
					// random equipment and hiring happen once per fresh save. The unit is equipped
					// and hired before it is added to the player.
					unit.EquipRandomWeapon(1);
					unit.EquipRandomArmor(1);
					m_Player.EmployUnit(unit, true, false);
				}
				
				// CreateUnitParty is called only after this loop, so the parties are built from
				// the full unit list.
				m_Player.AddUnit(unit);
			}

			//開始データと同じシリアルが来ると問題あるので＋１
			if (maxSerial + 1 > m_LastSerial_Unit)
				m_LastSerial_Unit = maxSerial + 1;

			//雇った数分部隊を作る
			m_Player.CreateUnitParty();

			//---------------------------------------------------------------------------------------------
			//戦力ポイントの情報

			cBattlePointData[] bpDayaList = param.GetBattlePointDataList();
			// The number and order of points come from the static data list. Only the ID and the
			// team are read from PlayerPrefs, matched by array position, and all other fields come
			// from the data, so each Load replaces the array.
			m_BattlePoint = new cBattlePoint[bpDayaList.Length];
			for (uint i = 0; i < bpDayaList.Length; i++)
			{
				cBattlePointData bpData = bpDayaList[i];

				uint ID = (uint)PlayerPrefs.GetInt(string.Format("BattlePointID_{0:000}", i), (int)bpData._pointid);
				eTeam team = (eTeam)PlayerPrefs.GetInt(string.Format("BattlePointTeam_{0:000}", i), (int)bpData._team);
				// Neighbour slots 0 to 9 are copied from the ten data columns.
				uint[] adjoin = new uint[cBattlePoint.ADJOIN_POINT_MAX];
				adjoin[0] = bpData._adjoin0;
				adjoin[1] = bpData._adjoin1;
				adjoin[2] = bpData._adjoin2;
				adjoin[3] = bpData._adjoin3;
				adjoin[4] = bpData._adjoin4;
				adjoin[5] = bpData._adjoin5;
				adjoin[6] = bpData._adjoin6;
				adjoin[7] = bpData._adjoin7;
				adjoin[8] = bpData._adjoin8;
				adjoin[9] = bpData._adjoin9;

				m_BattlePoint[i] = new cBattlePoint(ID, bpData._taxrevenue, bpData._exp, bpData._reward, team, bpData._robbedrate,
					                             bpData._type, adjoin, bpData._bgm_id, bpData._bg_id);
			}

			//ボス城が出現したか
			param.IsOpenBossCastle = (0 != PlayerPrefs.GetInt(KEY_OPEN_BOSS_CASTLE, 0));
			
			//---------------------------------------------------------------------------------------------
			//施設

			for (uint i = 0; i < (uint)eFacilityID.Max; i++)
			{
				// A facility with no stored value gets level 1 and no investment running.
				int lv = PlayerPrefs.GetInt(string.Format("FacilityLevel_{0:000}", i), 1);
				bool isInvest = (0 < PlayerPrefs.GetInt(string.Format("FacilityExecInvest_{0:000}", i), 0));

				m_Player.SetFacility((eFacilityID)i, lv, isInvest);
			}


			//---------------------------------------------------------------------------------------------
			//会話フラグ
			cBattleTalkMan.setSaveValue((uint)PlayerPrefs.GetInt(KEY_BATTLE_EVENT_FLAG, 0));
		}

		//================================================================================================
		//セーブ
		public void Save()
		{
			// State is read from the ParamManager's player, record and battle points, but the two
			// prologue flags come from this instance's m_Player. NEWGAME is set to 0 first, so a
			// later Load skips the new-game equip and hire step.
			mbParamManager param = mbGameManager.getInstance().ParamManager;

			//新規ゲーム判定
			PlayerPrefs.SetInt("NEWGAME", 0);

			//所持ゴールド
			PlayerPrefs.SetInt("PlayerMoney", param.Player.Money);

			//ターン数
			PlayerPrefs.SetInt("PlayerTurn", param.Player.Turn);


			//雇える数
			PlayerPrefs.SetInt("RewardCount", param.Player.RewardCount);

			//追加でもらった雇える数
			PlayerPrefs.SetInt(KEY_ADS_REWARD_COUNT, param.Player.AdsRewardCount);

			//早送りフラグ
			PlayerPrefs.SetInt(KEY_IS_FAST_FORWARD, (param.Player.IsFastForward) ? 1 : 0);

			//レコード
			SaveRecord();

			//ステージの難易度
			PlayerPrefs.SetInt(KEY_STAGE_DIFF, param.Player.StageDiff);

			//解放中の難易度
			for (int i = 0; i < param.Player.IsOpenDiff.Length; i++)
			{
				switch ((eDiff)i)
				{
				case eDiff.Easy: 
					PlayerPrefs.SetInt(KEY_OPEN_DIFF_EASY, (param.Player.IsOpenDiff[i]) ? 1 : 0);
					break;
				case eDiff.Normal:
					PlayerPrefs.SetInt(KEY_OPEN_DIFF_NORMAL, (param.Player.IsOpenDiff[i]) ? 1 : 0);
					break;
				case eDiff.Hard:
					PlayerPrefs.SetInt(KEY_OPEN_DIFF_HARD, (param.Player.IsOpenDiff[i]) ? 1 : 0);
					break;
				default: break;
				}
			}

			//チュートリアル表示フラグ
			for (int i = 0; i < param.Player.IsShowTuto.Length; i++)
			{
				PlayerPrefs.SetInt(string.Format(KEY_SHOW_TUTO, i), (param.Player.IsShowTuto[i]) ? 1 : 0);
			}

			//プロローグ表示済みフラグ
			PlayerPrefs.SetInt(KEY_SHOW_FIRST_PROLOGUE, (m_Player.IsShow_FirstPrologue) ? 1 : 0);
			PlayerPrefs.SetInt(KEY_SHOW_PROLOGUE, (m_Player.IsShow_Prologue) ? 1 : 0);

			//------------------------------------------------------------------------------------------------------------
			//ユニットの情報

			List<cUnit> unitList = param.Player.GetUnitListAll();

			//雇用上限（0から途切れず格納したい値）	※リストだから要素数
			PlayerPrefs.SetInt("UnitCount", unitList.Count);

			//使っていないシリアルナンバー
			PlayerPrefs.SetInt("LastSerial_Unit", (int)param.LastSerial_Unit);

			// Units are stored under indices 0 to Count-1 with UnitCount equal to Count. Entries
			// at higher indices left by an earlier, larger save remain, but Load reads only
			// UnitCount of them.
			for (int i = 0; i < unitList.Count; i++)
			{
				cUnit unit = unitList[i];

				//必ず必須のデータ
				PlayerPrefs.SetInt(string.Format("UnitLevel_{0:000}", i), unit.Level);
				PlayerPrefs.SetInt(string.Format("UnitJob_{0:000}", i), (int)unit.Job);
				// Unsigned values are stored through int casts, and Load casts them back to uint,
				// so they round-trip.
				PlayerPrefs.SetInt(string.Format("UnitSerial_{0:000}", i), (int)unit.Serial);

				//セーブしないと問題が起きそうなデータ
				PlayerPrefs.SetInt(string.Format("UnitExp_{0:000}", i), unit.TotalExp);
				PlayerPrefs.SetInt(string.Format("UnitDead_{0:000}", i), (unit.isDead) ? 1 : 0);
				PlayerPrefs.SetInt(string.Format("UnitEmploy_{0:000}", i), (unit.isEmploy) ? 1 : 0);
				PlayerPrefs.SetInt(string.Format("UnitReward_{0:000}", i), (unit.isReward) ? 1 : 0);
				PlayerPrefs.SetInt(string.Format("UnitMoney_{0:000}", i), unit.Money);
				PlayerPrefs.SetInt(string.Format("UnitName_{0:000}", i), (int)unit.NameID);
				PlayerPrefs.SetInt(string.Format("UnitHobby_{0:000}", i), (int)unit.HobbyID);
				PlayerPrefs.SetInt(string.Format("UnitSkill_{0:000}", i), (int)unit.SkillID);
				PlayerPrefs.SetInt(string.Format("UnitPartyIndex_{0:000}", i), unit.PartyIndex);
				PlayerPrefs.SetInt(string.Format("UnitOrderIndex_{0:000}", i), unit.OrderIndex);

				//装備
				PlayerPrefs.SetInt(string.Format("UnitWeaponID_{0:000}", i), (int)unit.WeaponID);
				PlayerPrefs.SetInt(string.Format("UnitArmorID_{0:000}", i), (int)unit.ArmorID);
			}

			//---------------------------------------------------------------------------------------------
			//戦力拠点の情報

			cBattlePoint[] bpList = param.GetBattlePointListAll();
			// Only ID and team are persisted, under the list position. Load pairs them with the
			// static data list by that same index, so the two lists must be in the same order.
			for (uint i = 0; i < bpList.Length; i++)
			{
				cBattlePoint bp = bpList[i];

				PlayerPrefs.SetInt(string.Format("BattlePointID_{0:000}", i), (int)bp.ID);
				PlayerPrefs.SetInt(string.Format("BattlePointTeam_{0:000}", i), (int)bp.Team);
			}

			//ボス城が出現したか
			PlayerPrefs.SetInt(KEY_OPEN_BOSS_CASTLE, (param.IsOpenBossCastle) ? 1 : 0);


			//--------------------------------------------------------------------------------------------
			//施設

			for (uint i = 0; i < (uint)eFacilityID.Max; i++)
			{
				// Writes both the level and the investment flag for every facility up to
				// eFacilityID.Max.
				cFacilityBase fb = param.Player.GetFacility((eFacilityID)i);

				PlayerPrefs.SetInt(string.Format("FacilityLevel_{0:000}", i), fb.Level);
				PlayerPrefs.SetInt(string.Format("FacilityExecInvest_{0:000}", i), (fb.isExecInvest) ? 1 : 0);
			}

			//--------------------------------------------------------------------------------------------
			//会話フラグ
			PlayerPrefs.SetInt(KEY_BATTLE_EVENT_FLAG, (int)cBattleTalkMan.getSaveValue());

		}

		//================================================================================================
		//セーブ
		public void SaveInvest()
		{
			// Partial save of only money and investment flags; facility levels, units and all
			// other keys keep their previously saved values.
			mbParamManager param = mbGameManager.getInstance().ParamManager;

			//所持ゴールド
			PlayerPrefs.SetInt("PlayerMoney", param.Player.Money);

			//--------------------------------------------------------------------------------------------
			//施設

			for (uint i = 0; i < (uint)eFacilityID.Max; i++)
			{
				cFacilityBase fb = param.Player.GetFacility((eFacilityID)i);
				PlayerPrefs.SetInt(string.Format("FacilityExecInvest_{0:000}", i), (fb.isExecInvest) ? 1 : 0);
			}

		}

		//================================================================================================
		//レコードデータのセーブ
		public void SaveRecord()
		{
			// Writes every record index up to eRecord.Max from the ParamManager's record; Save
			// calls this too.
			mbParamManager param = mbGameManager.getInstance().ParamManager;
			
			//レコード
			for (int i = 0; i < (int)eRecord.Max; i++)
			{
				PlayerPrefs.SetInt(string.Format("Record_{0:000}", i), param.Record.GetRecord((eRecord)i));
			}
		}


		//================================================================================================
		//リセット	※かんたんに言うと新規ゲームと同じだけど、デバック用なので内容が不自然でもしょうがない
		public void Reset()
		{
			// Debug reset that changes live objects and then persists them through Save. Money,
			// records, facilities and difficulty settings are left as they are, and the turn
			// becomes 0 rather than Load's default of 1.
			mbParamManager param = mbGameManager.getInstance().ParamManager;

			//------------------------------------------------------
			//戦力拠点

			cBattlePoint[] bplist = param.GetBattlePointListAll();
			for (uint i = 0; i < bplist.Length; i++)
			{
				// Castle points keep their current team; every other point is handed to the enemy.
				if (bplist[i].BattlePointType == eBattlePointType.Castle) continue;

				bplist[i].SetTeam(eTeam.Enemy);
			}


			//-------------------------------------------------------
			//ユニット	※部隊も全部削除

			List<cUnit> unitList = param.Player.GetUnitList(true);
			for (int i = 0; i < unitList.Count; i++)
			{
				// The list is taken from ParamManager's player, and each unit is removed through
				// this instance's Player.
				Player.RemoveUnit(unitList[i]);
			}

			//--------------------------------------------------------
			//メッセージ

			cBattleTalkMan.resetTalkedAll();


			//--------------------------------------------------------
			//ボス城は出現フラグ
			param.IsOpenBossCastle = false;

			//----------------------------------
			//プロローグ表示
			param.Player.IsShow_Prologue = false;

			//--------------------------------
			//ターン数
			param.Player.Turn = 0;


			//---------------------------------
			//保存

			param.SaveData.Save();
		}

		public void ResetAll()
		{
			// Deletes every PlayerPrefs key of the application, not only the keys used here.
			PlayerPrefs.DeleteAll();

			mbGameManager man = mbGameManager.getInstance();
			// Reloading with no keys makes every value fall back to its default, and NEWGAME reads
			// as 1, so the new-game path runs.
			man.ParamManager.LoadSaveData();
		}

	}

}
