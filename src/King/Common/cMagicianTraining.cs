/*
 * Holds one level of the magician training facility: the base facility fields plus training
 * experience and the level range that cPlayer.CreateAuditionUnits uses when drawing magician
 * candidates.
 */
using UnityEngine;

/**
 * cMagicianTraining - 魔術師トレーニング施設
 */

namespace King.Common
{
	public class cMagicianTraining : cFacilityBase
	{
		private int m_TrainingExp;
		private int m_EmployMinLevel;
		private int m_EmployMaxLevel;

		public int TrainingExp { get { return m_TrainingExp; } }
		public int EmployMinLevel { get { return m_EmployMinLevel; } }
		public int EmployMaxLevel { get { return m_EmployMaxLevel; } }

		//! コンストラクタ
		public cMagicianTraining( int lv, bool is_exec_invest, int cost, int exp, int lv_min, int lv_max )
		{
			// Nothing changes these values after construction; a level change builds a new object.
			m_ID = eFacilityID.MagicianTraining;
			m_Level = lv;
			m_isExecInvest = is_exec_invest;
			m_InvestCost = cost;
			m_TrainingExp = exp;
			m_EmployMinLevel = lv_min;
			m_EmployMaxLevel = lv_max;
		}

	}// * class end.
}// * namespace end.
