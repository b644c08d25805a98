/*
 * Armor shop facility whose constructor stores the given level, invest flag and cost in the
 * facility base fields under the ArmorShop ID.
 */
using UnityEngine;
using TallaVio.AUSTIN.Binary;

namespace King.Common
{
	// 防具屋
	public class cArmorShop : cFacilityBase
	{
		// コンストラクタ
		public cArmorShop( int lv, bool is_exec_invest, int cost )
		{
			m_ID = eFacilityID.ArmorShop;
			m_Level = lv;

			// マスタ更新に伴い投資しているかの判定
			m_isExecInvest	= is_exec_invest;
			m_InvestCost	= cost;
		}
	}
}
