/*
 * Checks that the tables Game.Boot loads answer the parameter lookups, and that cRecord keeps the
 * lowest clear turn.
 */
using System.Linq;
using King.Common;
using Xunit;

namespace King.Tests
{
	public class DataTests
	{
		[Fact]
		public void LookupsAnswerFromTheTablesTheBootLoads()
		{
			Game.Boot();
			var pm = Game.Param;

			var warrior = pm.GetUnitData(eUnitJob.Warrior, 30);
			Assert.Equal(eUnitJob.Warrior, warrior._job);
			Assert.Equal(30, warrior._level);
			Assert.Equal(43500, warrior._totalExp);
			Assert.Equal(12000, pm.GetMarketData(12)._investcost);

			var armor = pm.GetEquipData(eEquipType.Armor, 1);
			Assert.Equal(eEquipType.Armor, armor._type);
			Assert.Equal(20101u, armor._itemid);

			// StageDiff chooses which battle points the list returns; at 1 the list holds 1001 to
			// 1003 and 1011, whose enemy entries include serial 40001.
			pm.Player.StageDiff = 1;
			Assert.Equal(new uint[] { 1001, 1002, 1003, 1011 }, pm.GetBattlePointList().Select(p => p.ID).ToArray());
			var entries = pm.GetEnemyEntryList(1011);
			Assert.Contains(entries.m_EnemyEntry, e => e.m_EnemyBase.Serial == 40001);
			Assert.Equal(2u, pm.GetAdsRewardData(99)._count);
			Assert.Equal("The gods granted you {0}G!", pm.GetLocalizeText("HomeAdsRewardText"));
		}

		[Fact]
		public void ANewRecordTakesTheFirstClearTurnAsItsMinimum()
		{
			var record = new cRecord();
			// 12 is stored first and 15 is larger, so the minimum stays 12.
			record.SetRecord(eRecord.ClearTurnMin, 12);
			record.SetRecord(eRecord.ClearTurnMin, 15);
			Assert.Equal(12, record.GetRecord(eRecord.ClearTurnMin));
		}
	}
}
