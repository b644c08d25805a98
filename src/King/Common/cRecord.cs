using UnityEngine;

/**
 * cRecord - 統計データ
 */

namespace King.Common
{
	//! 　統計データ
	public class cRecord
	{
		private int[] m_Record;

		//! コンストラクタ
		public cRecord()
		{
			// Eight slots indexed by eRecord; every value starts at 0 but the minimum clear turn,
			// which starts unset (-1) as SetRecord expects.
			m_Record = new int[ (int)eRecord.Max ];
			m_Record[ (int)eRecord.ClearTurnMin ] = -1;
		}

		//! 指定した統計の値を取得
		public int GetRecord( eRecord record )
		{
			return m_Record[ (int)record ];
		}// * method end.

		//! 統計を直接設定 from json
		public void LoadRecord( eRecord record, int value )
		{
			// Writes the value as is, bypassing the min/max rules in SetRecord.
			m_Record[ (int)record ] = value;
		}// * method end.

		//! 統計を設定
		public void SetRecord( eRecord record, int value )
		{
			switch( record )
			{
			case eRecord.TotalClearCount:
			case eRecord.TotalEmployUnitCount:
			case eRecord.TotalRemoveUnitCount:
			case eRecord.TotalUnitDeadCount:
				m_Record[ (int)record ] = value;
				break;
			case eRecord.TotalEmployUnitLvMax:
			case eRecord.TotalRemoveUnitLvMax:
				if( m_Record[ (int)record ] < value )
				{
					m_Record[ (int)record ] = value;
				}
				break;
			case eRecord.ClearTurnMin:
				// -1 means no clear recorded yet.
				if( m_Record[ (int)record ] == -1 || m_Record[ (int)record ] > value )
				{
					m_Record[ (int)record ] = value;
				}
				break;
			case eRecord.ClearTurnMax:
				if( m_Record[ (int)record ] < value )
				{
					m_Record[ (int)record ] = value;
				}
				break;
			default:
				break;
			}
		}// * method end.
	}// * class end.
}// * namespace end.
