/*
 * Facility object for the warrior training ground. It sets the shared facility fields and keeps a
 * training experience amount plus a level range for hired characters, all exposed read-only.
 */
namespace King.Common
{
	/// <summary>
	/// 戦士訓練場クラス
	/// </summary>
	public class cWarriorTraining : cFacilityBase
	{
		private int m_TrainingExp;		// 訓練経験値
		private int m_EmployMinLevel;	// 雇用キャラレベル下限
		private int m_EmployMaxLevel;	// 雇用キャラレベル上限


		public cWarriorTraining(int lv, bool is_exec_invest, int cost, int exp, int lv_min, int lv_max)
		{
			this.m_ID				= eFacilityID.WarriorTraining;

			this.m_Level			= lv;

			this.m_isExecInvest		= is_exec_invest;
			this.m_InvestCost		= cost;
			
			// These three values are set only here; nothing in the class changes them later.
			m_TrainingExp			= exp;
			m_EmployMinLevel		= lv_min;
			m_EmployMaxLevel		= lv_max;
		}

		// 訓練経験値
		public int TrainingExp
		{
			get { return m_TrainingExp; }
		}

		// 雇用キャラレベル下限
		public int EmployMinLevel
		{
			get { return m_EmployMinLevel; }
		}

		// 雇用キャラレベル上限
		public int EmployMaxLevel
		{
			get { return m_EmployMaxLevel; }
		}

	}//cWarriorTraining
}//King.Common
