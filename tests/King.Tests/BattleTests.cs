using King.Common;
using King.Home;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;
using Xunit;

namespace King.Tests
{
	public class BattleTests
	{
		// Sorties the parties as Home does: each party gets its point, then the battle data and "Battle".
		private static cBattleData Sortie(params uint[] points)
		{
			cPlayer player = Game.Param.Player;
			for (int i = 0; i < points.Length; i++) player.GetUnitParty(i, false).CombatPointID = points[i];
			var data = new cBattleData();
			data.SetData();
			mbSceneControllerHome.BattleData = data;
			player.resetAdsRewardCount();
			SceneManager.LoadScene("Battle");
			return data;
		}

		// Hires a unit of the level into the party, as the audition and the party screen do.
		private static void Hire(int party, eUnitJob job, int level)
		{
			cPlayer player = Game.Param.Player;
			var unit = new cUnit(Game.Param.GetUnitData(job, level));
			player.AddUnit(unit);
			player.EmployUnit(unit, true, false);
			player.GetUnitParty(party, false).AddUnit(unit);
		}

		private static void PlayToHome()
		{
			for (int i = 0; i < 100 && Host.SceneName != "Home"; i++) Host.Frames(60);
		}

		[Fact]
		public void AWeakPartyLosesToAStrongPointAndAStrongPartyBeatsAWeakOne()
		{
			Game.Boot();
			foreach (var job in new[] { eUnitJob.Warrior, eUnitJob.Warrior, eUnitJob.Magician, eUnitJob.Priest }) Hire(1, job, 30);
			cUnit[] starters = (cUnit[])Game.Param.Player.GetUnitParty(0, false).m_UnitList.Clone();
			cBattleData data = Sortie(1011, 1001);

			PlayToHome();

			Assert.Equal("Home", Host.SceneName);
			Assert.False(data.m_isWin[0]);
			Assert.True(data.m_isWin[1]);
			Assert.All(starters, u => Assert.True(u == null || u.isDead));
		}
	}
}
