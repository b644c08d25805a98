/*
 * Models one hireable party member: its base stats, equipment, hobby and skill entries, money, and
 * flags for death, employment and reward. Three constructors fill it: one restores a save record,
 * one builds a hired unit from level data with a random name, hobby and skill, and one builds an
 * arena unit from level data with the hobby, skill and gear it is given. The last two take a
 * serial from the parameter manager and then advance it. Derived properties add weapon, armor,
 * hobby and skill bonuses to the base stats, and build localization keys for display text. AddExp
 * walks the per-job level table and reloads base stats, while the shop helpers pick gear and pay
 * for it from the unit's own money.
 */
using System.Collections.Generic;
using UnityEngine;

namespace King.Common
{
	/// <summary>
	/// ユニットクラス
	/// </summary>
	public class cUnit : cCharaBase
	{
		/// <summary>
		/// Checked by AddExp, which adds no experience once the level equals this value.
		/// </summary>
		public const int LEVEL_MAX = 30;	// レベル最大
		public const int HOBBY_MAX = 100;	// 趣味最大
		public const int SKILL_MAX = 100;	// 特技最大

		/// <summary>
		/// Cumulative experience, compared in AddExp against the _totalExp threshold of each
		/// next-level row.
		/// </summary>
		private int m_TotalExp;			// 総経験値
		/// <summary>
		/// Amount taken from the player's money, not the unit's, when Revival is called with
		/// pay_cost; AddExp reloads it from the level table.
		/// </summary>
		private int m_RevivalCost;		// 復活コスト

		/// <summary>
		/// The unit's own purse: CalcBuyEquip filters candidates by it and BuyEquip spends from it.
		/// </summary>
		private int m_Money;			// 所持金

		private eUnitJob m_Job;			// 職業
		/// <summary>
		/// Key number for the name text; generated units get 1001 to 1100 or 2001 to 2100, and
		/// values below 2000 make m_isMan true.
		/// </summary>
		private uint m_NameID;			// 名前
		private cHobbySkill m_Hobby;	// 趣味
		private cHobbySkill m_Skill;	// 特技

		private bool m_isDead;			// 死亡フラグ
		private bool m_isEmploy;		// 雇用フラグ
		private bool m_isReward;		// 報酬受け取りフラグ

		/// <summary>
		/// Null means no weapon; WeaponID then reports 0, the same value the save constructor
		/// treats as empty, so the slot stays empty across a save and load.
		/// </summary>
		private cEquip m_Weapon;		// 武器
		private cEquip m_Armor;			// 鎧

		// 出撃時に使われているパラメータ
		private int m_PartyIndex = -1;		// 配置
		/// <summary>
		/// This and m_PartyIndex start at -1, the same value cUnitParty.RemoveUnit writes back;
		/// cUnitParty uses the order index as the unit's slot number.
		/// </summary>
		private int m_OrderIndex = -1;		// 順番
		private bool m_isMan = true;

		// 戦闘中の新死亡フラグ
		private bool m_isNewDead;


		/// <summary>
		/// Leaves the fields declared here at their defaults: no equipment, null hobby and skill,
		/// both party indexes -1 and m_isMan true.
		/// </summary>
		public cUnit()
		{

		}

		//==============================================================================
		// コンストラクタ（セーブから　＆　EDITORで作成した時）
		//==============================================================================
		public cUnit(uint serial, eUnitJob job, int lv, int totalExp, 
			int atk, int _int, int hp, int spd, int agl, int interval, int range, 
			int downRate, int revivalCost, uint name_id, uint hobby_id, uint skill_id, 
			int partyIdx, int orderIdx, bool is_dead, bool is_employ, bool is_reward, int money,
			uint weapon_id, uint armor_id)
		{
			// Restores a saved or editor-made unit as given; only the equipment, hobby and skill
			// objects are looked up again from master data by id.
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;

			this.m_Serial = serial;

			m_Level		= lv;
			m_HP		= hp;
			m_ATK		= atk;
			m_INT		= _int;
			m_SPD		= spd;
			m_AGL		= agl;
			m_Range		= range;
			m_Interval	= interval;
			m_DownRate	= downRate;

			m_TotalExp	= totalExp;
			m_RevivalCost = revivalCost;

			m_Money		= money;

			m_Job		= job;

			// An id of 0 stands for an empty slot, matching what WeaponID and ArmorID return.
			if (weapon_id == 0)
			{
				m_Weapon = null;
			}
			else
			{
				cEquipData wp = paramMgr.GetEquipData(weapon_id);
				m_Weapon = new cEquip(wp);
			}

			if (armor_id == 0)
			{
				m_Armor = null;
			}
			else
			{
				cEquipData am = paramMgr.GetEquipData(armor_id);
				m_Armor = new cEquip(am);
			}

			m_NameID	= name_id;
			// Sex is derived from the id range rather than stored separately.
			m_isMan = (m_NameID < 2000);

			m_Hobby		= paramMgr.GetHobbySkill(hobby_id);
			m_Skill		= paramMgr.GetHobbySkill(skill_id);

			m_isDead	= is_dead;
			m_isEmploy	= is_employ;
			m_isReward	= is_reward;

			// Sets both indexes in one call; -1, -1 leaves the unit outside any party.
			SetParty(partyIdx, orderIdx);
		}


		//==============================================================================
		// コンストラクタ（プレイ時：仲間雇用時）
		//==============================================================================
		public cUnit(cUnitData data)
		{
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;

			m_Serial			= paramMgr.LastSerial_Unit;

			m_Level				= data._level;
			m_HP				= data._hp;
			m_ATK				= data._atk;
			m_INT				= data._int;
			m_SPD				= data._spd;
			m_AGL				= data._agl;
			m_Range				= data._range;
			m_Interval			= data._interval;
			m_DownRate			= data._downRate;

			m_TotalExp			= data._totalExp;
			m_RevivalCost		= data._revivalCost;

			// A newly hired unit starts with no money and no equipment, and m_isEmploy and
			// m_isReward stay false.
			m_Money				= 0;

			m_Job				= data._job;

			// 装備
			m_Weapon			= null;
			m_Armor				= null;

			// ランダムで名前作る
			int name_literal	= UnityEngine.Random.Range(1, 101);
			// Unity's integer Random.Range excludes the upper bound, so name_literal is 1 to 100
			// and sex is 1 or 2. For example, 42 with sex 1 gives id 1042 (m_isMan true), and 42
			// with sex 2 gives 2042 (m_isMan false).
			int sex				= UnityEngine.Random.Range(1, 3);
			m_NameID			= (uint)(name_literal + (1000 * sex));
			m_isMan				= (m_NameID < 2000);

			// ランダムで趣味と特技作る
			int hobby_literal	= UnityEngine.Random.Range(1, 101);
			// Hobby and skill are drawn independently from ids 1 to 100, so both can land on the
			// same entry.
			m_Hobby				= paramMgr.GetHobbySkill((uint)hobby_literal);

			int skill_literal	= UnityEngine.Random.Range(1, 101);
			m_Skill				= paramMgr.GetHobbySkill((uint)skill_literal);

			m_isDead			= false;

			// The serial counter is advanced only after this unit has copied LastSerial_Unit, so
			// the read has to stay ahead of this call.
			paramMgr.AddSerial_Unit();
		}

		//==============================================================================
		// コンストラクタ（決闘場戦闘用）
		//==============================================================================
		public cUnit(
			cUnitData data, uint hobbyId, uint skillId, uint wepId, uint amrId)
		{
			// Copies stats the same way as the hiring constructor, but takes equipment, hobby and
			// skill from the caller's ids and flags the unit as employed.
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;

			m_Serial			= paramMgr.LastSerial_Unit;

			m_Level				= data._level;
			m_HP				= data._hp;
			m_ATK				= data._atk;
			m_INT				= data._int;
			m_SPD				= data._spd;
			m_AGL				= data._agl;
			m_Range				= data._range;
			m_Interval			= data._interval;
			m_DownRate			= data._downRate;

			m_TotalExp			= data._totalExp;
			m_RevivalCost		= data._revivalCost;

			m_Money				= 0;

			m_Job				= data._job;

			// 装備
			if( wepId == 0 )
			{
				m_Weapon		= null;
			}
			else
			{
				cEquipData equipdata = paramMgr.GetEquipData( wepId );
				m_Weapon		= new cEquip( equipdata );
			}
			if( amrId == 0 )
			{
				m_Armor			= null;
			}
			else
			{
				cEquipData equipdata = paramMgr.GetEquipData( amrId );
				m_Armor			= new cEquip( equipdata );
			}

			// ランダムで名前作る
			int name_literal	= UnityEngine.Random.Range(1, 101);
			int sex				= UnityEngine.Random.Range(1, 3);
			m_NameID			= (uint)(name_literal + (1000 * sex));
			m_isMan				= ( m_NameID < 2000 );

			m_Hobby				= paramMgr.GetHobbySkill( hobbyId );
			m_Skill				= paramMgr.GetHobbySkill( skillId );

			m_isDead			= false;
			m_isEmploy			= true;

			paramMgr.AddSerial_Unit();
		}

		// ID
		public uint Serial
		{
			get { return m_Serial; }
		}

		// レベル
		public int Level
		{
			get { return m_Level; }
		}

		// HP系
		public int HP
		{
			get { return m_HP; }
		}

		public int ATK
		{
			get { return m_ATK; }
		}

		public int INT
		{
			get { return m_INT; }
		}

		public int SPD
		{
			get { return m_SPD; }
		}

		public int AGL
		{
			get { return m_AGL; }
		}

		public int Range
		{
			get { return m_Range; }
		}

		public int Interval
		{
			get { return m_Interval; }
		}

		public int DownRate
		{
			get { return m_DownRate; }
		}

		// 所持金
		public int Money
		{
			get { return m_Money; }
		}

		// 名前ID
		public uint NameID
		{
			get { return m_NameID; }
		}

		// 趣味ID
		public int HobbyID
		{
			// Reads ID straight from the hobby entry, so a hobby must be set; the Fixd totals
			// below count a null hobby as zero instead.
			get { return m_Hobby.ID; }
		}

		public cHobbySkill HobbyState
		{
			get{ return m_Hobby; }
		}

		// 特技ID
		public int SkillID
		{
			get { return m_Skill.ID; }
		}

		public cHobbySkill SkillState
		{
			get{ return m_Skill; }
		}

		// 職業
		public eUnitJob Job
		{
			get { return m_Job; }
		}

		// 武器
		public cEquip Weapon
		{
			get { return m_Weapon; }
		}

		// 鎧
		public cEquip Armor
		{
			get { return m_Armor; }
		}

		// 死亡？
		public bool isDead
		{
			get { return m_isDead; }
		}

		// 雇用中？
		public bool isEmploy
		{
			get { return m_isEmploy; }
		}

		// 報酬受取
		public bool isReward
		{
			get { return m_isReward; }
			set { m_isReward = value; }
		}

		// 復活コスト
		public int RevivalCost
		{
			get { return m_RevivalCost; }
		}

		// 総経験値
		public int TotalExp
		{
			get { return m_TotalExp; }
		}

		// 編成位置
		public int PartyIndex
		{
			get { return m_PartyIndex; }
		}

		// 並び順
		public int OrderIndex
		{
			get { return m_OrderIndex; }
			// Writable on its own so callers can reorder a unit without touching PartyIndex;
			// SetParty sets both.
			set { m_OrderIndex = value;}
		}

		// 性別
		public bool isMan
		{
			get { return m_isMan; }
		}

		// 戦闘中の新しい死亡フラグ
		public bool isNewDead
		{
			// True from the moment SetDead turns a living unit dead until ResetNewDead clears it.
			get { return m_isNewDead; }
		}
			
		//----
		// Util
		//----
		// 装備武器名
		public string WeaponName
		{
			get
			{
				// An empty slot shows the text for key WeaponName_00000, since D5 pads 0 to five
				// digits; ArmorName does the same with ArmorName_00000.
				if (m_Weapon == null)
				{
					mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
					string key = string.Format("WeaponName_{0:D5}", 0);
					return paramMgr.GetLocalizeText(key);
				}
				else
				{
					return m_Weapon.Name;
				}
			} //WeaponName
		}

		// 装備鎧名
		public string ArmorName
		{
			get
			{
				if (m_Armor == null)
				{
					mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
					string key = string.Format("ArmorName_{0:D5}", 0);
					return paramMgr.GetLocalizeText(key);
				}
				else
				{
					return m_Armor.Name;
				}
			} //ArmorName
		}

		// 名前
		public string Name
		{
			get
			{
				mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
				string format = "CharaName_{0}";
				// NameID goes in unpadded, so 1042 gives key CharaName_1042.
				return paramMgr.GetLocalizeText(string.Format(format, m_NameID));
			} //Name
		}

		// 趣味
		public string Hobby
		{
			get
			{
				mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
				string format = "Profile_{0:000}";
				// Hobby and skill share the Profile_ key table; ID 7 formats as Profile_007.
				return paramMgr.GetLocalizeText(string.Format(format, m_Hobby.ID));
			}// Hobby
		}

		// 特技
		public string Skill
		{
			get
			{
				mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
				string format = "Profile_{0:000}";
				return paramMgr.GetLocalizeText(string.Format(format, m_Skill.ID));
			}// Skill
		}

		// 職業名
		public string JobName
		{
			get
			{
				mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
				string format = "HeroJobName_{0:00}";
				// The job enum's integer value is padded to two digits, so 2 gives HeroJobName_02.
				return paramMgr.GetLocalizeText(string.Format(format, (int)m_Job));
			} //JobName
		}

		//----
		// Fixdパラメータ（実際に使用されているパラメータ）
		//----
		// 体力
		public int FixdHP
		{
			get
			{
				// Effective value is base plus weapon, armor, hobby and skill bonuses, with any
				// missing piece counting 0. For example, base 100, weapon 5, armor 10, hobby 3 and
				// no skill give 118.
				int equip_HP = (m_Weapon == null) ? 0 : m_Weapon.HP;
				int armor_HP = (m_Armor == null) ? 0 : m_Armor.HP;
				int hobby_HP = (m_Hobby == null) ? 0 : m_Hobby._hp;
				int skill_HP = (m_Skill == null) ? 0 : m_Skill._hp;
				return m_HP + equip_HP + armor_HP + hobby_HP + skill_HP;
			}
		}

		// 物攻
		public int FixdATK
		{
			get
			{
				int equip_ATK = (m_Weapon == null) ? 0 : m_Weapon.ATK;
				int armor_ATK = (m_Armor == null) ? 0 : m_Armor.ATK;
				int hobby_ATK = (m_Hobby == null) ? 0 : m_Hobby._atk;
				int skill_ATK = (m_Skill == null) ? 0 : m_Skill._atk;
				return m_ATK + equip_ATK + armor_ATK + hobby_ATK + skill_ATK;
			}
		}

		// 魔攻
		public int FixdINT
		{
			get
			{
				int equip_INT = (m_Weapon == null) ? 0 : m_Weapon.INT;
				int armor_INT = (m_Armor == null) ? 0 : m_Armor.INT;
				int hobby_INT = (m_Hobby == null) ? 0 : m_Hobby._int;
				int skill_INT = (m_Skill == null) ? 0 : m_Skill._int;
				return m_INT + equip_INT + armor_INT + hobby_INT + skill_INT;
			}
		}

		// 素早さ
		public int FixdSPD
		{
			get
			{
				int equip_SPD = (m_Weapon == null) ? 0 : m_Weapon.SPD;
				int armor_SPD = (m_Armor == null) ? 0 : m_Armor.SPD;
				int hobby_SPD = (m_Hobby == null) ? 0 : m_Hobby._spd;
				int skill_SPD = (m_Skill == null) ? 0 : m_Skill._spd;
				return m_SPD + equip_SPD + armor_SPD + hobby_SPD + skill_SPD;
			}
		}

		// 回避率
		public int FixdAGL
		{
			get
			{
				int equip_AGL = (m_Weapon == null) ? 0 : m_Weapon.AGL;
				int armor_AGL = (m_Armor == null) ? 0 : m_Armor.AGL;
				int hobby_AGL = (m_Hobby == null) ? 0 : m_Hobby._agl;
				int skill_AGL = (m_Skill == null) ? 0 : m_Skill._agl;
				return m_AGL + equip_AGL + armor_AGL + hobby_AGL + skill_AGL;
			}
		}

		// 射程
		public int FixdRange
		{
			get
			{
				// Range and Interval add only equipment bonuses; hobby and skill do not change
				// them.
				int equip_Range = (m_Weapon == null) ? 0 : m_Weapon.Range;
				int armor_Range = (m_Armor == null) ? 0 : m_Armor.Range;
				return m_Range + equip_Range + armor_Range;
			}
		}

		// 間隔
		public int FixdInterval
		{
			get
			{
				int equip_Interval = (m_Weapon == null) ? 0 : m_Weapon.Interval;
				int armor_Interval = (m_Armor == null) ? 0 : m_Armor.Interval;
				return m_Interval + equip_Interval + armor_Interval;
			}
		}

		// 装備

		// 武器ID
		public uint WeaponID
		{
			get
			{
				if (m_Weapon == null)
				{
					return 0;
				}
				else
				{
					return m_Weapon.ID;
				}
			}
		}

		// 防具ID
		public uint ArmorID
		{
			get
			{
				if (m_Armor == null)
				{
					return 0;
				}
				else
				{
					return m_Armor.ID;
				}
			}
		}

		// 装備品HP
		public int EquipHP
		{
			get
			{
				// Equipment-only share of FixdHP, leaving out base, hobby and skill; the other
				// Equip properties below split their Fixd totals the same way.
				int equip_HP = (m_Weapon == null) ? 0 : m_Weapon.HP;
				int armor_HP = (m_Armor == null) ? 0 : m_Armor.HP;
				return equip_HP + armor_HP;
			}
		}

		// 装備品ATK
		public int EquipATK
		{
			get
			{
				int equip_ATK = (m_Weapon == null) ? 0 : m_Weapon.ATK;
				int armor_ATK = (m_Armor == null) ? 0 : m_Armor.ATK;
				return equip_ATK + armor_ATK;
			}
		}

		// 装備品INT
		public int EquipINT
		{
			get
			{
				int equip_INT = (m_Weapon == null) ? 0 : m_Weapon.INT;
				int armor_INT = (m_Armor == null) ? 0 : m_Armor.INT;
				return equip_INT + armor_INT;
			}
		}
		
		// 装備品SPD
		public int EquipSPD
		{
			get
			{
				int equip_SPD = (m_Weapon == null) ? 0 : m_Weapon.SPD;
				int armor_SPD = (m_Armor == null) ? 0 : m_Armor.SPD;
				return equip_SPD + armor_SPD;
			}
		}
		
		// 装備品AGL
		public int EquipAGL
		{
			get
			{
				int equip_AGL = (m_Weapon == null) ? 0 : m_Weapon.AGL;
				int armor_AGL = (m_Armor == null) ? 0 : m_Armor.AGL;
				return equip_AGL + armor_AGL;
			}
		}
		
		// 装備品Range
		public int EquipRange
		{
			get
			{
				int equip_Range = (m_Weapon == null) ? 0 : m_Weapon.Range;
				int armor_Range = (m_Armor == null) ? 0 : m_Armor.Range;
				return equip_Range + armor_Range;
			}
		}
		
		// 装備品Interval
		public int EquipInterval
		{
			get
			{
				int equip_Interval = (m_Weapon == null) ? 0 : m_Weapon.Interval;
				int armor_Interval = (m_Armor == null) ? 0 : m_Armor.Interval;
				return equip_Interval + armor_Interval;
			}
		}

		//==============================================================================
		// 所持金を加算
		//==============================================================================
		public int AddMoney( int add_value )
		{
			// No bound is applied: negative amounts subtract, and the new balance is returned.
			this.m_Money += add_value;
			return this.m_Money;
		}

		//==============================================================================
		// 雇用料を計算して返す
		//==============================================================================
		public int EmployCost()
		{
			int equip_Price = (m_Weapon == null)	? 0 : m_Weapon.Price;
			int armor_Price = (m_Armor == null)	? 0 : m_Armor.Price;

			// For example, level 3 with a weapon priced 200 and no armor costs 1500 + 200 = 1700.
			return (m_Level * 500) + equip_Price + armor_Price;
		}

		//==============================================================================
		// 戦闘費用を計算して返す
		//==============================================================================
		public int CombatCost()
		{
			// 総ユニット経費
			if (m_isDead && !m_isNewDead)
			{
				// A unit that was already dead before this battle costs nothing; one that died
				// during it (m_isNewDead) still pays.
				return 0;
			}

			// For example, level 4 gives 800.
			return m_Level * 200;
		}

		//==============================================================================
		// 雇用中フラグを設定（true = 雇用中）
		//==============================================================================
		public void SetEmploy( bool is_employ )
		{
			m_isEmploy = is_employ;
		}

		//==============================================================================
		// 死亡フラグを設定（true = 死亡）
		//==============================================================================
		public void SetDead( bool is_dead )
		{
			// m_isNewDead is raised only on a change from living to dead; setting false leaves it
			// as it is, so only ResetNewDead clears it.
			if (!m_isDead && is_dead)
			{
				m_isNewDead = is_dead;
			}
			m_isDead = is_dead;
		}

		//==============================================================================
		// 戦闘中の新死亡フラグをリセット
		//==============================================================================
		public void ResetNewDead()
		{
			m_isNewDead = false;
		}

		//==============================================================================
		// 配置と並び順を設定
		//==============================================================================
		public void SetParty( int party_idx, int order_idx )
		{
			m_PartyIndex = party_idx;
			m_OrderIndex = order_idx;
		}

		//==============================================================================
		// 復活させる（ようは、死亡フラグをfalseにするだけ）
		//==============================================================================
		public bool Revival( bool pay_cost = true )
		{
			// A living unit cannot be revived, and nothing is charged.
			if ( !m_isDead )
			{
				return false;
			}

			if( pay_cost )
			{
				// パラメータマネージャーからプレイヤー情報取得
				cPlayer player = mbGameManager.getInstance().ParamManager.Player;

				// 所持金が足りていなければ復活できない
				if( player.Money < RevivalCost )
				{
					return false;
				}
				// The cost comes out of the player's funds, not m_Money. The balance check runs
				// before anything changes, so a failed revival leaves both money and the dead flag
				// untouched.
				player.AddMoney( -RevivalCost );
				SetDead( false );    // 最後に死亡フラグを下す
			}
			else
			{
				SetDead( false );    // 最後に死亡フラグを下す
			}

			return true;
		}

		//============================================================================
		// 自分のキャラのキングから見た観点のキャラサムネイルが標準の何番を使用するかを返す
		//============================================================================
		public int GetThumbSpriteNum()
		{
			// Each job uses an adjacent pair of sprite numbers, male first: Warrior 0 and 1,
			// Magician 2 and 3, Priest 4 and 5; any other job falls back to 0.
			switch ( m_Job )
			{
			case eUnitJob.Warrior:
				return ( isMan ) ? ( 0 ) : ( 1 );

			case eUnitJob.Magician:
				return ( isMan ) ? ( 2 ) : ( 3 );

			case eUnitJob.Priest:
				return ( isMan ) ? ( 4 ) : ( 5 );

			default:
				return 0;
			}
		}

		//============================================================================
		// 自キャラに経験値加算　（戻り値：レベルアップしたらtrue）
		//============================================================================
		public bool AddExp( int exp )
		{
			// 最大Lvならば経験値を加算しない
			if( m_Level == LEVEL_MAX )
			{
				// At the cap the experience is discarded, not stored.
				return false;
			}

			// パラメータマネージャー取得
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;

			// Experience is added before the table lookup, so it is kept even when the next-level
			// row is missing and the method returns false.
			this.m_TotalExp += exp;

			cUnitData data = paramMgr.GetUnitData( m_Job, (m_Level + 1) );
			if( data == null )
			{// 最大Lvならば
				return false;
			}

			bool is_lvup		= false;
			int total_require_exp = data._totalExp;
			// Climbs as many levels as the total covers. For example, at level 2 with thresholds
			// 100 for level 3 and 250 for level 4, a total of 290 reaches level 4, then stops at
			// the first higher threshold or missing row.
			while( this.m_TotalExp >= total_require_exp )
			{
				if( this.m_TotalExp >= total_require_exp )
				{// LvUP
					this.m_Level++;
					is_lvup = true;
				}

				data = paramMgr.GetUnitData( m_Job, (m_Level + 1) );
				if( data == null )
				{// 最大レベルならば
					break;
				}
				total_require_exp = data._totalExp;
			}

			// Lvから必要ステータス情報を取得する
			data = paramMgr.GetUnitData( m_Job, (m_Level) );

			// Base stats are replaced by the table row for the current level whether or not a
			// level was gained, so any direct change to them is overwritten here.
			this.m_HP			= data._hp;
			this.m_ATK			= data._atk;
			this.m_INT			= data._int;
			this.m_SPD			= data._spd;
			this.m_AGL			= data._agl;
			this.m_Range		= data._range;
			this.m_Interval		= data._interval;
			this.m_DownRate		= data._downRate;

			this.m_RevivalCost	= data._revivalCost;

			// The job is also reassigned from the row, which was itself looked up by this job.
			this.m_Job			= data._job;

			return is_lvup;
		}

		//==============================================================================
		// キャラに武器を装備させる
		//==============================================================================
		public void EquipRandomWeapon(int facility_lv)
		{	
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;

			// リストから指定した職業の指定したレベルのもの以下の情報を取得
			List<cEquipData> allEquipWeapons = paramMgr.GetEquipDataToList(eEquipType.Weapon);
			// Only weapons for this unit's job at or below the facility level qualify; when none
			// do, the current weapon is kept.
			List<cEquipData> equipWeapons = allEquipWeapons.FindAll(delegate(cEquipData x){return (x._job == m_Job && x._level <= facility_lv);});

			if (equipWeapons.Count == 0)
			{
				return;
			}

			// ランダムで選考
			int weapon_idx = Random.Range(0, equipWeapons.Count);
			cEquipData seleted_weapon = equipWeapons[weapon_idx];

			// なかったら終わり
			if (seleted_weapon == null)
			{
				return;
			}

			// Replaces any current weapon with a new instance of the chosen entry, with no refund.
			m_Weapon = new cEquip(seleted_weapon);
		}

		//==============================================================================
		// キャラに鎧を装備させる
		//==============================================================================
		public void EquipRandomArmor(int facility_lv)
		{
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;
			
			// リストから指定した職業の指定したレベルのもの以下の情報を取得
			List<cEquipData> allEquipArmors = paramMgr.GetEquipDataToList(eEquipType.Armor);
			// Same selection as EquipRandomWeapon, applied to armor entries.
			List<cEquipData> seleted_Armors = allEquipArmors.FindAll(delegate(cEquipData x){return (x._job == m_Job && x._level <= facility_lv);});
			
			if (seleted_Armors.Count == 0)
			{
				return;
			}

			// ランダムで選考
			int armor_idx = Random.Range(0, seleted_Armors.Count);
			cEquipData seleted_armor = seleted_Armors[armor_idx];
			
			// なかったら終わり
			if (seleted_armor == null)
			{
				return;
			}
			m_Armor = new cEquip(seleted_armor);
		}

		//==============================================================================
		// 武器・防具ショップで購入する装備品を選ぶ
		//==============================================================================
		public cEquipData CalcBuyEquip(int wpnShop_lv, int amrShop_lv)
		{
			mbParamManager paramMgr = mbGameManager.getInstance().ParamManager;

			// An empty slot counts as level 0, so its next candidate is a level 1 item.
			int weapon_lv = (m_Weapon == null) ? 0 : m_Weapon.Level;
			int armor_lv = (m_Armor == null) ? 0 : m_Armor.Level;

			// Once both pieces reach level 12, nothing more is picked.
			if (weapon_lv >= 12 && armor_lv >= 12)
			{
				return null;
			}

			// Random.Range(0, 2) returns 0 or 1, so weapon and armor are each tried half the time.
			// Only the chosen slot is considered; if it yields nothing, null is returned without
			// trying the other.
			bool equip_weapon = (Random.Range(0, 2) > 0);

			if (equip_weapon && weapon_lv < wpnShop_lv)
			{
				// 武器のレベルが露店以下に達しているならば
				List<cEquipData> allEquipWeapons = paramMgr.GetEquipDataToList(eEquipType.Weapon);
				// Candidates are for this job, exactly one level above the current item, and
				// affordable from the unit's own money. For example, a level 2 weapon with a shop
				// at level 4 looks only at level 3 weapons.
				List<cEquipData> new_equipWeapons = allEquipWeapons.FindAll(delegate(cEquipData x){ return ((x._job == m_Job) && x._level == weapon_lv + 1 && x._price <= m_Money);});
				if (new_equipWeapons.Count > 0)
				{
					// ランダムで選考
					int weapon_idx = Random.Range(0, new_equipWeapons.Count);
					return new_equipWeapons[weapon_idx];
				}
			}
			else if (!equip_weapon && armor_lv < amrShop_lv)
			{
				// 防具のレベルが露店以下に達しているならば
				List<cEquipData> allEquipArmors = paramMgr.GetEquipDataToList(eEquipType.Armor);
				List<cEquipData> new_equipArmors = allEquipArmors.FindAll(delegate(cEquipData x){ return ((x._job == m_Job) && x._level == armor_lv + 1 && x._price <= m_Money);});
				if (new_equipArmors.Count > 0)
				{
					// ランダムで選考
					int armor_idx = Random.Range(0, new_equipArmors.Count);
					return new_equipArmors[armor_idx];
				}
			}
			return null;
		}

		//==============================================================================
		// 武器・防具ショップで装備品を購入
		//==============================================================================
		public void BuyEquip(cEquipData data)
		{
			// A purchase the unit cannot afford changes nothing.
			if (data._price > m_Money)
			{
				return;
			}
			// The item's type picks which slot is replaced; a type other than weapon or armor
			// neither equips nor charges.
			switch(data._type)
			{
			case eEquipType.Weapon:
				m_Weapon = new cEquip(data);
				AddMoney(-data._price);
				break;
			
			case eEquipType.Armor:
				m_Armor = new cEquip(data);
				AddMoney(-data._price);
				break;
			default:
				break;
			}
		}

	} //cUnit
} //King.Common
