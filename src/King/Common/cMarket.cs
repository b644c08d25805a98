/*
 * Holds one market level: the base facility fields plus the tax revenue from that level's market
 * table row.
 */
using UnityEngine;

/**
 * cMarket - 市場
 */

namespace King.Common
{
	public class cMarket : cFacilityBase
	{
		private int m_TaxRevenue;

		public int TaxRevenue
		{
			get{ return m_TaxRevenue; }
		}

		//! コンストラクタ
		public cMarket( int lv, bool is_exec_invest, int cost, int tax )
		{
			m_ID = eFacilityID.Market;
			m_Level = lv;
			m_isExecInvest = is_exec_invest;
			m_InvestCost = cost;
			m_TaxRevenue = tax;
		}
	}// * class end.
}// * namespace end.
