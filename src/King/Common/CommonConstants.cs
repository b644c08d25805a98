/*
 * Declares game-wide enums for aura colors, battle point types, difficulty, enemy types,
 * equipment, facilities, navigation modes, records, teams, tutorials, unit jobs and party type.
 * Eight of the twelve run from 0 and end in Max, which equals the count of values before it;
 * eDiff, eNaviMode, eTutorialType and eUnitPartyType have no Max.
 */
namespace King.Common
{
	// オーラ色
	public enum eAura : int
	{
		Blue = 0,
		Yellow,
		Green,
		Red,
		Max,
	}

	// 戦闘地点の種別
	public enum eBattlePointType : int
	{
		None = 0,
		Castle,
		Normal,
		BossCastle,
		Max,
	}

	// 難易度
	public enum eDiff : int
	{
		/// <summary>
		/// Easy, Normal and Hard map to 1, 2 and 3, with None at 0.
		/// </summary>
		None = 0,
		Easy,
		Normal,
		Hard,
	}

	// 敵の種別
	public enum eEnemyType : int
	{
		None = 0,
		Zako,
		Warrior,
		Magician,
		Boss,
		Max,
	}

	// 装備の種別
	public enum eEquipType : int
	{
		None = 0,
		Weapon,
		Armor,
		Max,
	}

	// 施設ID
	public enum eFacilityID : int
	{
		/// <summary>
		/// Market is 0, so there is no None value here; Max is 6.
		/// </summary>
		Market = 0,
		WeaponShop,
		ArmorShop,
		WarriorTraining,
		MagicianTraining,
		PriestTraining,
		Max,
	}

	// ナビゲーションモード
	public enum eNaviMode : int
	{
		None = 0,
		Top,
		UnitList,
		Party,
		Facility,
		Audition,
		WorldMap_Top,
		WorldMap_PartySelect,
		WorldMap_PointSelect,
		WorldMap_SelectOK,
	}

	// 記録
	public enum eRecord : int
	{
		TotalClearCount = 0,
		TotalEmployUnitLvMax,
		TotalRemoveUnitLvMax,
		TotalEmployUnitCount,
		TotalRemoveUnitCount,
		TotalUnitDeadCount,
		ClearTurnMin,
		ClearTurnMax,
		Max,
	}

	// 陣営
	public enum eTeam : int
	{
		None = 0,
		Player,
		Enemy,
		Max,
	}

	// チュートリアル種別
	public enum eTutorialType : int
	{
		FirstTop = 0,
		FirstUnitList,
		FirstAudition,
		FirstParty,
		FirstCity,
		FirstWorld,
	}

	// ユニットの職業
	public enum eUnitJob : int
	{
		None = 0,
		Warrior,
		Magician,
		Priest,
		Max,
	}

	// ユニットの部隊
	public enum eUnitPartyType : int
	{
		/// <summary>
		/// Party ids are 0 to 4; Boss is 5 (cUnitParty.PARTY_MAX) and marks "no party given".
		/// </summary>
		Boss = 5,
	}
}
