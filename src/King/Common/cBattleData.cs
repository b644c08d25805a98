/*
 * Collects the battle setup for up to five parties. SetData copies each party that can fight and
 * has a nonzero combat point into the next free slot, together with that point's ID and enemy
 * list. The damage and recovery totals accumulate separately through the two add methods.
 */
using TallaVio.AUSTIN.Binary;
using King.Battle;

namespace King.Common
{
	// 戦闘のデータ
	public class cBattleData
	{
		/// <summary>
		/// 戦闘パーティーの最大数.
		/// </summary>
		public const int ENTRY_MAX = 5;

		// 総ダメージ
		private uint m_TotalDamage;

		// 回復総数.
		private uint m_TotalRecovery;

		// バトルポイントID
		uint[]	m_BattlePointID	= new uint[ ENTRY_MAX ];

		// 戦闘パーティー
		public cUnitParty[] m_EntryParty;

		// 戦闘エネミーリスト
		public cEnemyEntryList[] m_EntryEnemy;

		// 戦闘に勝利したかのフラグ
		public bool[] m_isWin = new bool[ ENTRY_MAX ];

		public cBattleData()
		{
			m_EntryParty = new cUnitParty[ ENTRY_MAX ];
			m_EntryEnemy = new cEnemyEntryList[ ENTRY_MAX ];

			for( int i = 0; i < m_isWin.Length; i++ )
			{
				m_isWin[i] = false;
			}

			m_TotalDamage	= 0;
			m_TotalRecovery	= 0;
		}

		// バトルポイントID取得
		public uint BattlePointID( int index )
		{
			// Only indices at or above ENTRY_MAX are caught here; they return 0, as do slots that
			// were never filled.
			if( index >= ENTRY_MAX )
			{
				return 0;
			}

			return m_BattlePointID[ index ];
		}

		// 値設定
		public void SetData()
		{
			mbParamManager paramManager = mbGameManager.getInstance().ParamManager;

			int idx = 0;
			// 戦闘可能パーティー登録.
			for( int i = 0; i < ENTRY_MAX; i++ )
			{
				cUnitParty party = paramManager.Player.GetUnitParty( i, false );

				// 戦闘できないパーティは外す.
				if( party.isPossibleCombat() == false
				|| 	party.CombatPointID == 0 )
				{
					continue;
				}

				// idx advances only for a kept party, so slots are packed. If parties 0 and 3
				// qualify they land in slots 0 and 1, and later slots keep their earlier contents.
				m_BattlePointID[ idx ]	= party.CombatPointID;

				// 戦闘可能キャラリスト登録.
				m_EntryParty[ idx ] 	= party;

				// 戦闘可能エネミーリスト登録.
				cEnemyEntryList entryList	= paramManager.GetEnemyEntryList( party.CombatPointID );
				m_EntryEnemy[ idx ] 	= entryList;

				idx++;
			}
		}

		// ダメージを足し込む.
		public void AddTotalDamage( int damage )
		{
			// The int is converted to uint. In the default unchecked context, (uint)-5 is
			// 4294967291, and adding it wraps so the total drops by 5.
			m_TotalDamage += (uint)damage;
		}

		// 回復を足し込む.
		public void AddTotalRecovery( int recovery )
		{
			m_TotalRecovery += (uint)recovery;
		}
	}
}
