/*
 * Holds enemy spawn setup for a battle: cEnemyEntryList groups cEnemyEntry records under a battle
 * point ID, each naming an enemy, how many appear, and the time or kill count that triggers them,
 * while cEnemyEntryData reads raw spawn rows from a binary reader. loadArray reads a count and
 * then that many rows in sequence, so the reader must sit at the count.
 */
using System.Collections.Generic;
using TallaVio.AUSTIN.Binary;
using UnityEngine;

namespace King.Battle
{
	public class cEnemyEntryList
	{

		public uint m_BattlePointID;
		public List<cEnemyEntry> m_EnemyEntry;

		public cEnemyEntryList()
		{
			// The list is created here so AddEnemyEntry works right after construction;
			// m_BattlePointID stays 0 until set.
			m_EnemyEntry = new List<cEnemyEntry>();
		}

		public void AddEnemyEntry(cEnemyEntry entry)
		{
			m_EnemyEntry.Add(entry);
		}
	
	}



	//**********************************************************
	// 敵の出現情報
	public class cEnemyEntry
	{

		// どのポイント用のエネミーか
		public uint		m_BattlePointID;
		// 敵データへのポインタ(一つの敵の情報をまとめた専用データへのポインタ)
		public King.Common.cEnemy	m_EnemyBase;
		// 出現数
		public int		m_EntryCount;
		// バトル開始何秒後に出現するか
		public int		m_EntryTime;
		// 何体討伐したら出現するか
		public int		m_EntryKillCount;
		// 出現中か
		public bool		m_IsEntry;

		public cEnemyEntry()
		{
		}

		public cEnemyEntry(uint id ,King.Common.cEnemy enemyBase, int entryCount, int entryTime, int entryKillCount, bool isEntry)
		{
			m_BattlePointID = id;
			m_EnemyBase = enemyBase;
			m_EntryCount = entryCount;
			m_EntryTime = entryTime;
			m_EntryKillCount = entryKillCount;
			m_IsEntry = isEntry;
		}
	}


	//**********************************************************
	// 出現エネミーの情報を読みだすクラス
	public class cEnemyEntryData
	{
	
	

		public int		ID			{ private set; get; }
		public uint		_pointid	{ private set; get; }
		public uint		_enemyid	{ private set; get; }
		public int		_count		{ private set; get; }
		public int		_time		{ private set; get; }
		public int		_kill_count	{ private set; get; }
	
		//------------------------------------------
		public override string ToString()
		{
			return string.Format ("[cSample: ID={0},  _pointid={1},  _enemyid={2},  _count={3},  _time={4},  _kill_count={5},  ]",ID, _pointid, _enemyid, _count, _time, _kill_count, 0);
		}
	
		//------------------------------------------
		public cEnemyEntryData(int id, cBinaryReader reader)
		{
			ID				= id;
			// Fields are read in this fixed order, two uints then three ints, which must match the
			// binary layout.
			_pointid		= reader.getUInt();
			_enemyid		= reader.getUInt();
			_count			= reader.getInt();
			_time			= reader.getInt();
			_kill_count		= reader.getInt();
	
		}
		
		//------------------------------------------
		public static cEnemyEntryData[] loadArray(cBinaryReader reader)
		{
			cEnemyEntryData[] array = new cEnemyEntryData[reader.getInt()];    //データの数はintの値です
			for(int i = 0; i < array.Length; i++) {
				// Each row's ID is its position in the array, starting at 0, not a value read from
				// the data.
				array[i] = new cEnemyEntryData(i, reader);
			}
			return array;
		}
	}
	
}
