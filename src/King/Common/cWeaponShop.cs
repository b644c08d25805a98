/*
 * Weapon shop facility that only fills the shared facility fields with its ID, level, invest flag
 * and cost.
 */
namespace King.Common
{
	/// <summary>
	/// 武器屋クラス
	/// </summary>
	public class cWeaponShop : cFacilityBase
	{
		public cWeaponShop(int lv, bool is_exec_invest, int cost)
		{
			this.m_ID				= eFacilityID.WeaponShop;

			this.m_Level			= lv;

			this.m_isExecInvest		= is_exec_invest;
			this.m_InvestCost		= cost;
		}
	}//cWeaponShop
}//King.Common
