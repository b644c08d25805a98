/*
 * Keeps up to four units in a fixed array that stays packed toward the front, and keeps each
 * member's party and order indexes in step with its slot. Adding fills the first free slot and
 * removing shifts later members forward. The remaining methods scan the slots for free space,
 * living members, member counts and the summed battle cost.
 */
namespace King.Common
{
	/// <summary>
	/// ユニットパーティークラス
	/// </summary>
	public class cUnitParty
	{
		public const int PARTY_MAX = 5;		// パーティー最大数
		public const int MEMBER_MAX = 4;	// パーティーに参加できる最大人数

		private uint m_ID;					// 5が出撃位置

		private uint m_CombatPointID;		// 戦闘地点ID

		/// <summary>
		/// Null marks an empty slot, and a member's OrderIndex equals its slot number.
		/// </summary>
		public cUnit[] m_UnitList;


		public cUnitParty()
		{
			m_UnitList = new cUnit[ MEMBER_MAX ];
			m_ID = ( uint )PARTY_MAX;

			m_CombatPointID = 0;
		}

		public uint ID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}

		public uint CombatPointID
		{
			get { return m_CombatPointID; }
			set { m_CombatPointID = value; }
		}

		public bool isPossibleJoin()
		{
			for( int i = 0; i < m_UnitList.Length; ++i )
			{
				if( m_UnitList[ i ] == null )
				{
					return true;
				}
			}

			return false;
		}

		public void RemoveUnit( cUnit unit )
		{
			// The unit's OrderIndex is used as its slot, so the unit must belong to this party; an
			// index of -1 would throw.
			int idx = unit.OrderIndex;
			unit.SetParty( -1, -1 );
			m_UnitList[ idx ] = null;

			// 順番をずらす
			for( int i = idx; i < m_UnitList.Length - 1; ++i )
			{
				// For example, removing B from [A,B,C,D] gives [A,C,D,null], with C and D
				// renumbered to 1 and 2.
				m_UnitList[ i ] = m_UnitList[ i + 1 ];
				if( m_UnitList[ i ] != null )
				{
					m_UnitList[ i ].SetParty( ( int )m_ID, i );
				}
				m_UnitList[ i + 1 ] = null;
			}
		}

		public void AddUnit( cUnit unit )
		{
			int idx = -1;	// 空いている配列の数値
			for( int i = 0; i < m_UnitList.Length; ++i )
			{
				if( m_UnitList[ i ] == null )
				{
					idx = i;
					break;
				}
			}

			// When all four slots are taken, the unit is not added and keeps its old indexes;
			// isPossibleJoin reports this case beforehand.
			if( idx != -1 )
			{
				m_UnitList[ idx ] = unit;
				unit.SetParty( ( int )m_ID, idx );
			}
		}

		//--------
		// 戦闘が可能ならばtrue
		//--------
		public bool isPossibleCombat()
		{
			for( int i = 0; i < m_UnitList.Length; ++i )
			{
				if( m_UnitList[ i ] != null && !m_UnitList[ i ].isDead )
				{
					return true;	// 一人でも生きていれば戦闘可能
				}
			}

			return false;
		}
	
		public int GetCost()
		{
			int temp = 0;
			for( int i = 0; i < m_UnitList.Length; ++i )
			{
				if( m_UnitList[ i ] != null )
				{
					// Members that were already dead before the battle add 0 through CombatCost.
					temp += m_UnitList[ i ].CombatCost();
				}
			}
			return temp;
		}

		//----
		// Util
		//----
		// ユニットの数を取得
		public int GetUnitCount()
		{
			int temp = 0;
			for( int i = 0; i < m_UnitList.Length; ++i )
			{
				if( m_UnitList[ i ] != null )
				{
					temp++;
				}
			}
			return temp;
		}

		public int GetUnitCount_ExceptDead()
		{
			int temp = 0;
			for( int i = 0; i < m_UnitList.Length; ++i )
			{
				cUnit unit = m_UnitList[ i ];
				if( unit == null )
				{
					continue;
				}

				if( !unit.isDead )
				{
					temp++;
				}
			}
			return temp;
		}

	} //cUnitParty
} //King.Common
