/*
 * Holds the game's static parameter tables and the player's save data behind one persistent
 * instance. LoadParam, started by mbGameManager, reads each table in turn from a binary asset with
 * cBinaryReader, yielding each frame until the asset finishes loading, then loads the save data
 * last. Player, Record and the save-based battle points stay null until that has run. Many getters
 * scan their array for a matching id, form id or level and return null on no match, while others
 * index arrays directly or build filtered arrays, one of them cached per id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TallaVio.AUSTIN;
using King.Common;
using King.Battle;

using TallaVio.AUSTIN.Binary;

namespace King {
	public class mbParamManager : MonoBehaviour {
		static mbParamManager g_instance = null;
		/// <summary>
		/// Set in Awake from mbGameManager.getInstance, so it is only filled if the game manager
		/// registered before this object was created.
		/// </summary>
		protected mbGameManager m_GameManager = null;		

		//セーブデータ
		private cSaveData m_SaveData = null;

		//ローカライズ
		private Dictionary<string, string> m_LocalizeDict = null;

		//Unit連番用
		private uint m_LastSerial_Unit = 0;

		//---パラメータ---
		//ユニット
		private cUnitData[] m_WarriorData = null;
		private cUnitData[] m_MagicianData = null;
		private cUnitData[] m_PriestData = null;

		//こだわり
		private cHobbySkill[] m_HobbySkill = null;

		//敵
		private cEnemyData[] m_EnemyData = null;
		private cEnemyFormData[] m_EnemyFormData = null;

		//戦闘ポイント
		private cBattlePoint[] m_BattlePoint = null;
		/// <summary>
		/// Static battle point table from battle_point_data, kept apart from the save-loaded
		/// m_BattlePoint and only handed out whole by GetBattlePointDataList.
		/// </summary>
		private cBattlePointData[] m_BattlePointData = null;


		//ボス城解放
		private bool m_IsOpenBossCastle;

		//敵データエントリー
		private List<cEnemyEntryList> m_EnemyEntryList = null;

		//プレイヤー
		private cPlayer m_Player = null;

		//記録
		private cRecord m_Record = null;

		//施設
		private cMarketData[] m_MarketData = null;
		private cWeaponShopData[] m_WeaponShopData = null;
		private cArmorShopData[] m_ArmorShopData = null;
		private cWarriorTrainingData[] m_WarriorTrainingData = null;
		private cMagicianTrainingData[] m_MagicianTrainingData = null;
		private cPriestTrainingData[] m_PriestTrainingData = null;

		//装備品
		private cEquipData[] m_EquipData = null;
		/// <summary>
		/// Index of the first Armor entry in m_EquipData, which GetEquipData uses to turn an armor
		/// id into an array index; it stays 0 if the table has no armor.
		/// </summary>
		private int m_ArmorOfs = 0;

		//装備データフォーム
		private cWeaponFormData[] m_WeaponFormData = null;
		private cArmorFormData[] m_ArmorFormData = null;

		private cAdsRewardData[] m_AdsRewardData = null;

		//ボス倒した時のセリフ
		private cThinkBossBomb[] m_ThinkBossBomb;

		//戦闘中自由セリフ表示テーブル
		private cBattleTalkData[] m_BattleTalkData = null;
		/// <summary>
		/// Per-id results of GetBattleTalkDataTable, filled on first request and kept for the
		/// object's lifetime, including empty arrays for ids with no lines.
		/// </summary>
		private Dictionary<uint, cBattleTalkData[]> m_BattleTalkTableCach = new Dictionary<uint, cBattleTalkData[]>();


		public static mbParamManager getInstance(){
			return g_instance;
		}

        public mbGameManager GameManager { get { return m_GameManager; } }

        public cSaveData SaveData { get { return m_SaveData; } }

		/// <summary>
		/// Returns null when the key is missing, since TryGetValue leaves the out value at its
		/// default.
		/// </summary>
		public string GetLocalizeText(string key){
			string dest;
			m_LocalizeDict.TryGetValue(key,out dest);
			return dest;
		}

		//Serial取得
		public uint LastSerial_Unit { get { return m_LastSerial_Unit; } }
		/// <summary>
		/// Only advances the in-memory counter; its starting value comes from the save data in
		/// LoadSaveData.
		/// </summary>
		public void AddSerial_Unit() { m_LastSerial_Unit++; }


		////
		////データ
		////

		//ユニット
		public cUnitData GetUnitData(eUnitJob job, int level){
			// Levels 0 through cUnit.LEVEL_MAX inclusive pass, so each job array needs LEVEL_MAX+1
			// entries for the index below to stay in range.
			if( level < 0 || cUnit.LEVEL_MAX < level ){
				return null;
			}

			switch( job ){
				case eUnitJob.Warrior:
					return m_WarriorData[level];

				case eUnitJob.Magician:
					return m_MagicianData[level];

				case eUnitJob.Priest:
					return m_PriestData[level];
			}

			// A job other than Warrior, Magician or Priest reaches this null.
			return null;
		}

		//こだわり
		public cHobbySkill GetHobbySkill( uint id ){
			// The id is used directly as an array index, so ids must match positions in the
			// name_data table.
			if( id < 0 || m_HobbySkill.Length <= id ){
				return null;
			}

			return m_HobbySkill[id];
		}

		//敵
		public cEnemyData GetEnemyData( uint id ){
			// Returns the first entry whose _enemyid matches; any later entry with the same id is
			// never reached.
			for( int i=0; i<m_EnemyData.Length; i++ ){
				if( m_EnemyData[i]._enemyid == id ){
					return m_EnemyData[i];
				}
			}

			return null;
		}

		public cEnemyFormData GetEnemyFormData(cEnemyData enemy) {
			if (enemy == null) {
				return null;
			}

			// Resolves the enemy's _form through the form id overload below.
			return GetEnemyFormData(enemy._form);
		}

		public cEnemyFormData GetEnemyFormData( uint formid ){
			for( int i=0; i<m_EnemyFormData.Length; i++ ){
				if( m_EnemyFormData[i]._formid == formid ){
					return m_EnemyFormData[i];
				}
			}

			return null;
		}

		//ボス城解放
		public bool IsOpenBossCastle { 
			set { m_IsOpenBossCastle = value; }
			get { return m_IsOpenBossCastle; }
		}

		//戦闘ポイント
		public cBattlePoint GetBattlePoint( uint id ){
			// Unlike GetBattlePointList, this searches points of every stage.
			for( int i=0; i<m_BattlePoint.Length; i++ ){
				if( m_BattlePoint[i].ID == id ){
					return m_BattlePoint[i];
				}
			}
			
			return null;
		}

		//戦闘用
		public cBattlePointData[] GetBattlePointDataList() {
			return m_BattlePointData;
		}

		//戦闘ポイント全取得
		public cBattlePoint[] GetBattlePointListAll(){
			return m_BattlePoint;
		}

		//戦闘ポイント
		public cBattlePoint[] GetBattlePointList(){
			List<cBattlePoint> list = new List<cBattlePoint>();

			for( int i=0; i<m_BattlePoint.Length; i++ ){
				// Integer division by 1000 takes the stage part of the id: id 2005 gives 2, so
				// that point is kept only when Player.StageDiff is 2. Player must already be
				// loaded from the save data.
				if( (m_BattlePoint[i].ID / 1000) != Player.StageDiff ){
					continue;
				}

				list.Add( m_BattlePoint[i] );
			}

			return list.ToArray();
		}

		public void updateFlagOpenBossCastle(){
			// Once opened, the flag is never cleared here; only the setter can reset it.
			if( m_IsOpenBossCastle == true ){
				return;
			}

			cBattlePoint[] point = GetBattlePointList();

			for( int i=0; i<point.Length; i++ ){
				// Boss castle points themselves do not count toward opening.
				if( point[i].BattlePointType == eBattlePointType.BossCastle ){
					continue;
				}

				// Any other point of the current stage still held by the enemy keeps the castle
				// closed.
				if( point[i].Team == eTeam.Enemy ){
					return;
				}
			}

			// Reached when every non-boss point of the stage is held by another team, or when the
			// current stage has no points at all.
			m_IsOpenBossCastle = true;
		}

		//敵データエントリー
		public cEnemyEntryList GetEnemyEntryList( uint id ){
			// Returns null when no entry list was built for this battle point id.
			return m_EnemyEntryList.Find( x => x.m_BattlePointID == id );
		}


		////
		////セーブデータ
		////

		//プレイヤー
		public cPlayer Player {
			get { return m_Player; }
		}
		
		//記録
		public cRecord Record {
			get { return m_Record; }
		}

		//施設
		public cMarketData GetMarketData(int level){
			// Facility tables are matched on the _level value rather than on position, so a level
			// with no row gives null.
			for( int i=0; i<m_MarketData.Length; i++ ){
				if( m_MarketData[i]._level == level ){
					return m_MarketData[i];
				}
			}

			return null;
		}

		public cWeaponShopData GetWeaponShopData(int level){
			for( int i=0; i<m_WeaponShopData.Length; i++ ){
				if( m_WeaponShopData[i]._level == level ){
					return m_WeaponShopData[i];
				}
			}
			
			return null;
		}

		public cArmorShopData GetArmorShopData(int level){
			for( int i=0; i<m_ArmorShopData.Length; i++ ){
				if( m_ArmorShopData[i]._level == level ){
					return m_ArmorShopData[i];
				}
			}
			
			return null;
		}

		public cWarriorTrainingData GetWarriorTrainingData(int level){
			for( int i=0; i<m_WarriorTrainingData.Length; i++ ){
				if( m_WarriorTrainingData[i]._level == level ){
					return m_WarriorTrainingData[i];
				}
			}
			
			return null;
		}
		public cMagicianTrainingData GetMagicianTrainingData(int level){
			for( int i=0; i<m_MagicianTrainingData.Length; i++ ){
				if( m_MagicianTrainingData[i]._level == level ){
					return m_MagicianTrainingData[i];
				}
			}
			
			return null;
		}
		public cPriestTrainingData GetPriestTrainingData(int level){
			for( int i=0; i<m_PriestTrainingData.Length; i++ ){
				if( m_PriestTrainingData[i]._level == level ){
					return m_PriestTrainingData[i];
				}
			}
			
			return null;
		}


		//装備品
		public cEquipData GetEquipData(eEquipType type, uint id){
			switch( type ){
				case eEquipType.Weapon:
					// Weapon ids index the array directly and armor ids are shifted by m_ArmorOfs:
					// with the first armor at index 40, armor id 3 reads index 43. The table must
					// list all weapons before any armor for this to hold.
					return m_EquipData[id];

				case eEquipType.Armor:
					return m_EquipData[id + m_ArmorOfs];
			}

			return null;
		}
		public cEquipData GetEquipData(uint itemid){
			for( int i=0; i<m_EquipData.Length; i++ ){
				if( m_EquipData[i]._itemid == itemid ){
					return m_EquipData[i];
				}
			}
			
			return null;
		}
		public List<cEquipData> GetEquipDataToList(eEquipType type = eEquipType.None){
			List<cEquipData> list = new List<cEquipData>();
			list.AddRange( m_EquipData );

			// Any type other than Weapon or Armor, including the default None, returns every
			// entry; each call returns a new list.
			if( type != eEquipType.Weapon && type != eEquipType.Armor ){
				return list;
			}

			return list.FindAll( x => x._type == type );
		}


		//装備データフォーム
		public cWeaponFormData GetWeaponFormData(cEquipData equip){
			if( equip == null ){
				return null;
			}
			
			return GetWeaponFormData( equip._form );
		}
		public cWeaponFormData GetWeaponFormData(uint formid){
			for( int i=0; i<m_WeaponFormData.Length; i++ ){
				if( m_WeaponFormData[i]._formid == formid ){
					return m_WeaponFormData[i];
				}
			}

			return null;
		}
		public cArmorFormData GetArmorFormData(cEquipData equip){
			if( equip == null ){
				return null;
			}
			
			return GetArmorFormData( equip._form );
		}
		public cArmorFormData GetArmorFormData(uint formid){
			for( int i=0; i<m_ArmorFormData.Length; i++ ){
				if( m_ArmorFormData[i]._formid == formid ){
					return m_ArmorFormData[i];
				}
			}
			
			return null;
		}

		public cAdsRewardData GetAdsRewardData( uint id ){
			for( int i=0; i<m_AdsRewardData.Length; i++ ){
				// Matches on _count; when nothing matches, the last entry is returned instead of
				// null.
				if( m_AdsRewardData[i]._count == id ){
					return m_AdsRewardData[i];
				}
			}

			return m_AdsRewardData[ m_AdsRewardData.Length-1 ];
		}

		//ボス撃破セリフ
		public cThinkBossBomb[] GetThinkBossBombTable( uint id ){
			System.Collections.ArrayList outputs	=	new System.Collections.ArrayList();
            // Builds a new array on each call and skips null slots; an id with no lines gives an
            // empty array.
            foreach(cThinkBossBomb data in m_ThinkBossBomb){
                if( data == null )	continue;
                if( data._id != id )	continue;

                outputs.Add(data);
            }
            return (King.Common.cThinkBossBomb[])outputs.ToArray( typeof(King.Common.cThinkBossBomb) );
		}


		//戦闘中自由セリフ
		public cBattleTalkData[] GetBattleTalkDataTable( uint id ){
			// The first request for an id filters the table and caches the result, so later
			// callers share the same array instance.
			if (!m_BattleTalkTableCach.ContainsKey(id)) {
				System.Collections.ArrayList outputs = new System.Collections.ArrayList();
				foreach (cBattleTalkData data in m_BattleTalkData) {
					if (data == null) continue;
					if (data._id != id) continue;

					outputs.Add(data);
				}

				m_BattleTalkTableCach[id] = (cBattleTalkData[])outputs.ToArray( typeof(cBattleTalkData) );
			}

			return m_BattleTalkTableCach[id];
		}


		private void Awake(){
			if( g_instance != null ){
				// A duplicate parameter manager removes itself so getInstance keeps returning the
				// first one.
				Destroy( this.gameObject );
				return;
			}
			
			if( g_instance == null ){
				g_instance = this;
			}
			
			DontDestroyOnLoad( this.gameObject );

            m_GameManager = mbGameManager.getInstance();
        }

		public IEnumerator LoadParam(){
			// Order matters: LoadEnemyEntryData looks up enemies that LoadEnemyData has already
			// loaded, and each step finishes before the next one starts.
			yield return LoadUnitData();

			yield return LoadHobbySkill();

			yield return LoadEnemyData();

            yield return LoadEnemyEntryData();

            yield return LoadBattlePointData();

			yield return LoadFacilityData();

			yield return LoadEquipData();

			yield return LoadEtcData();

			yield return LoadThinkBossBombData();

			yield return LoadBattleTalkData();

			yield return LoadLocalizeDict();

			//ローカルのセーブデータは後程
			LoadSaveData();
		}

		private IEnumerator LoadUnitData(){
			using( cBinaryReader br = new cBinaryReader() ){
				br.loadAndOpen( "Param/unit_data" );
				// loadAndOpen only starts the read; the loop yields one frame at a time until
				// isLoading clears, the same pattern every loader here follows.
				while( br.isLoading ){
					yield return null;
				}
				
				cUnitData[] unitData = cUnitData.loadArray( br );

				// Rows are split evenly into three job arrays: 300 rows give 100 slots per job,
				// and each row is stored at its _level. Rows with any other job are ignored.
				int job_length = unitData.Length / 3;
				m_WarriorData = new cUnitData[job_length];
				m_MagicianData = new cUnitData[job_length];
				m_PriestData = new cUnitData[job_length];

				for( int i=0; i<unitData.Length; i++ ){
					cUnitData data = unitData[i];
					switch( data._job ){
					case eUnitJob.Warrior:
						m_WarriorData[data._level] = unitData[i];
						break;

					case eUnitJob.Magician:
						m_MagicianData[data._level] = unitData[i];
						break;

					case eUnitJob.Priest:
						m_PriestData[data._level] = unitData[i];
						break;
					}
				}
			}
		}

		private IEnumerator LoadHobbySkill(){
			using( cBinaryReader br = new cBinaryReader() ){
				br.loadAndOpen( "Param/name_data" );
				while( br.isLoading ){
					yield return null;
				}
				
				m_HobbySkill = cHobbySkill.loadArray( br );
			}
		}

		private IEnumerator LoadEnemyData(){
			using( cBinaryReader br1 = new cBinaryReader() ){
				br1.loadAndOpen( "Param/enemy_data" );
				while( br1.isLoading ){
					yield return null;
				}

				m_EnemyData = cEnemyData.loadArray( br1 );
			}


			using( cBinaryReader br2 = new cBinaryReader() ){
				br2.loadAndOpen( "Param/enemy_form_data" );
				while( br2.isLoading ){
					yield return null;
				}
				
				m_EnemyFormData = cEnemyFormData.loadArray( br2 );
			}
		}

        private IEnumerator LoadEnemyEntryData() {
            using (cBinaryReader br = new cBinaryReader()) {
                br.loadAndOpen("Param/enemy_entry_data");
                while (br.isLoading) {
                    yield return null;
                }
                
                //敵データ
                cEnemyEntryData[] enemyEntryData = cEnemyEntryData.loadArray(br);

				//敵エントリー
				List<cEnemyEntry> entryList = new List<cEnemyEntry>();
				for( int i=0; i<enemyEntryData.Length; i++ ){
					//敵
					cEnemyData enemyData = GetEnemyData( enemyEntryData[i]._enemyid );
					if( enemyData == null ){
						continue;
					}

					// Each entry gets its own cEnemy built from the shared enemy data row.
					cEnemy enemy = new cEnemy( enemyData );

					//エントリー
					cEnemyEntry entry = new cEnemyEntry(enemyEntryData[i]._pointid, enemy, enemyEntryData[i]._count, enemyEntryData[i]._time, enemyEntryData[i]._kill_count, false);
					entryList.Add( entry );
				}

				//敵エントリー集約
				m_EnemyEntryList = new List<cEnemyEntryList>();
				for( int i=0; i<entryList.Count; i++ ){
					// Groups entries by battle point id, creating a list the first time a point id
					// appears.
					cEnemyEntryList el = m_EnemyEntryList.Find( x => x.m_BattlePointID == entryList[i].m_BattlePointID );
					if( el == null ){
						el = new cEnemyEntryList();
						el.m_BattlePointID = entryList[i].m_BattlePointID;
						m_EnemyEntryList.Add( el );
					}

					el.AddEnemyEntry( entryList[i] );
				}
            }
        }

        private IEnumerator LoadBattlePointData() {
            using (cBinaryReader br = new cBinaryReader()) {
                br.loadAndOpen("Param/battle_point_data");
                while (br.isLoading) {
                    yield return null;
                }

                m_BattlePointData = cBattlePointData.loadArray(br);
            }
        }

        /// <summary>
        /// Six tables are read one after another, each through its own reader that is disposed
        /// before the next one opens.
        /// </summary>
        private IEnumerator LoadFacilityData(){
			using( cBinaryReader br1 = new cBinaryReader() ){
				br1.loadAndOpen( "Param/market_data" );
				while( br1.isLoading ){
					yield return null;
				}
				m_MarketData = cMarketData.loadArray( br1 );
			}
			
			using( cBinaryReader br2 = new cBinaryReader() ){
				br2.loadAndOpen( "Param/weapon_shop_data" );
				while( br2.isLoading ){
					yield return null;
				}
				m_WeaponShopData = cWeaponShopData.loadArray( br2 );
			}
			
			using( cBinaryReader br3 = new cBinaryReader() ){
				br3.loadAndOpen( "Param/armor_shop_data" );
				while( br3.isLoading ){
					yield return null;
				}
				m_ArmorShopData = cArmorShopData.loadArray( br3 );
			}
			
			using( cBinaryReader br4 = new cBinaryReader() ){
				br4.loadAndOpen( "Param/warrior_training_data" );
				while( br4.isLoading ){
					yield return null;
				}
				m_WarriorTrainingData = cWarriorTrainingData.loadArray( br4 );
			}
			
			using( cBinaryReader br5 = new cBinaryReader() ){
				br5.loadAndOpen( "Param/magician_training_data" );
				while( br5.isLoading ){
					yield return null;
				}
				m_MagicianTrainingData = cMagicianTrainingData.loadArray( br5 );
			}
			
			using( cBinaryReader br6 = new cBinaryReader() ){
				br6.loadAndOpen( "Param/priest_training_data" );
				while( br6.isLoading ){
					yield return null;
				}
				m_PriestTrainingData = cPriestTrainingData.loadArray( br6 );
			}
		}
		
		private IEnumerator LoadEquipData(){
			using( cBinaryReader br = new cBinaryReader() ){
				br.loadAndOpen( "Param/equip_data" );
				while( br.isLoading ){
					yield return null;
				}
				
				m_EquipData = cEquipData.loadArray( br );

				//装備のオフセット確認
				for( int i=0; i<m_EquipData.Length; i++ ){
					if( m_EquipData[i]._type == eEquipType.Armor ){
						m_ArmorOfs = i;
						break;
					}
				}
			}

			using( cBinaryReader br = new cBinaryReader() ){
				br.loadAndOpen( "Param/weapon_form_data" );
				while( br.isLoading ){
					yield return null;
				}
				
				m_WeaponFormData = cWeaponFormData.loadArray( br );
			}
			
			using( cBinaryReader br = new cBinaryReader() ){
				br.loadAndOpen( "Param/armor_form_data" );
				while( br.isLoading ){
					yield return null;
				}
				
				m_ArmorFormData = cArmorFormData.loadArray( br );
			}
		}

		private IEnumerator LoadEtcData(){
			using( cBinaryReader br = new cBinaryReader() ){
				br.loadAndOpen( "Param/ads_reward_data" );
				while( br.isLoading ){
					yield return null;
				}
				
				m_AdsRewardData = cAdsRewardData.loadArray( br );
			}
		}

		private IEnumerator LoadThinkBossBombData(){
			using( cBinaryReader br = new cBinaryReader() )
			{				
				br.loadAndOpen( "Param/think_boss_bomb" );
				while( br.isLoading ){
					yield return null;
				}
				
				m_ThinkBossBomb	=	cThinkBossBomb.loadArray( br );
			}
		}


		private IEnumerator LoadBattleTalkData() {
			using( cBinaryReader br = new cBinaryReader() ) {
				br.loadAndOpen( "Param/battle_talk_data" );
				while( br.isLoading ){
					yield return null;
				}

				m_BattleTalkData = cBattleTalkData.loadArray( br );
			}
		}

		/// <summary>
		/// Replaces the whole dictionary each time it runs.
		/// </summary>
		public IEnumerator LoadLocalizeDict(){
			using( cBinaryReader br = new cBinaryReader() ){
				br.loadAndOpen( "Param/localization" );
				while( br.isLoading ){
					yield return null;
				}
				
				m_LocalizeDict = cLocalization.loadDict( br );
			}
		}

		public void LoadSaveData(){
			//ローカルデータロード
			m_SaveData = new cSaveData();
			// Save data is read synchronously, and the unit serial counter, Player, Record and
			// battle points are all taken from it in one step.
			m_SaveData.Load();

            m_LastSerial_Unit = m_SaveData.LastSerial_Unit;

            //プレイヤーをロード
            m_Player = m_SaveData.Player;

            //レコードをロード
            m_Record = m_SaveData.Record;

            //戦闘ポイントをロード
            m_BattlePoint = m_SaveData.BattlePoint;
		}
	}
}
