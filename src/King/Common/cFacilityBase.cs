/*
 * Base for town facilities. Subclasses fill in the ID, level, investment cost and invest flag, and
 * Name looks up a localized facility name keyed by the ID.
 */
using UnityEngine;

namespace King.Common
{
	// 施設の基底クラス
	public class cFacilityBase
	{
		// 施設レベルの最大
		public const int LEVEL_MAX = 12;

		// マスタに対応するGameObjectのname
		protected eFacilityID m_ID;

		// 施設レベル.
		protected int m_Level;

		// 投資金額
		protected int m_InvestCost;

		// マスタ更新に伴い投資しているかの判定
		protected bool m_isExecInvest;

		public bool isExecInvest
		{
			get { return m_isExecInvest; } 
			set { m_isExecInvest = value;  }
		}

		public eFacilityID ID
		{
			get { return m_ID; }
		}
		public int Level
		{
			get { return m_Level; }
		}
		public int InvestCost
		{
			get { return m_InvestCost; }
		}
		// 施設名.
		public string Name
		{
			get
			{
				mbParamManager paramManager = mbGameManager.getInstance().ParamManager;

				// The ID is zero-padded to three digits, so an ID value of 7 gives the key
				// FacilityName_007.
				string szIndex = "FacilityName_{0:000}";
				return paramManager.GetLocalizeText( string.Format( szIndex, (int)m_ID ) );
			}
		}
	}
}
