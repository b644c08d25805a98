using System;
using King.Battle;
using King.Common;
using King.Home;
using TallaVio.AUSM;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;
using Xunit;

namespace King.Tests
{
	public class BattleTests : IDisposable
	{
		// Home takes the battle data when it has run; a battle left halfway must not hand it on.
		public void Dispose()
		{
			mbSceneControllerHome.BattleData = null;
		}

		// Sorties parties 0, 1 ... to the points as Home does, then loads "Battle".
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

		// Hires a unit of that level into the party, as the audition and the party screen do.
		private static void Hire(int party, eUnitJob job, int level)
		{
			cPlayer player = Game.Param.Player;
			var unit = new cUnit(Game.Param.GetUnitData(job, level));
			player.AddUnit(unit);
			player.EmployUnit(unit, true, false);
			player.GetUnitParty(party, false).AddUnit(unit);
		}

		private static void Until(Func<bool> done)
		{
			for (int i = 0; !done(); i++)
			{
				Assert.True(i < 6000);
				Host.Frames(1);
			}
		}

		private static mbEnemyInput[] Enemies()
		{
			return Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(mbEnemyInput)), o => (mbEnemyInput)o);
		}

		private static mbUnitInput[] Units()
		{
			return Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(mbUnitInput)), o => (mbUnitInput)o);
		}

		[Fact]
		public void AWeakPartyLosesToAStrongPointAndAStrongPartyBeatsAWeakOne()
		{
			Game.Boot();
			foreach (var job in new[] { eUnitJob.Warrior, eUnitJob.Warrior, eUnitJob.Magician, eUnitJob.Priest }) Hire(1, job, 30);
			cUnit[] starters = (cUnit[])Game.Param.Player.GetUnitParty(0, false).m_UnitList.Clone();
			cUnit[] hired = (cUnit[])Game.Param.Player.GetUnitParty(1, false).m_UnitList.Clone();
			cBattleData data = Sortie(1011, 1001);

			Until(() => Host.Screen().Contains("StageName = Demon King's Castle (East)"));
			Until(() => Host.Screen().Contains("UIBattle_Talk(Clone)/Message = " + Game.Param.GetLocalizeText("BattleTalk_01_000")));
			Until(() => cSoundSource.LoadJingle("jingle_lose").Find("jingle_lose").isPlaying);
			Until(() => cSoundSource.LoadJingle("jingle_victory").Find("jingle_victory").isPlaying);
			Until(() => Host.SceneName == "Home");

			Assert.False(data.m_isWin[0]);
			Assert.All(starters, u => Assert.True(u == null || u.isDead));
			Assert.True(data.m_isWin[1]);
			Assert.All(hired, u => Assert.False(u.isDead));
		}

		[Fact]
		public void TheBossShowsItsGaugeAndBombsEveryUnitBelowItsMark()
		{
			Game.Boot();
			foreach (var job in new[] { eUnitJob.Warrior, eUnitJob.Warrior, eUnitJob.Magician, eUnitJob.Priest }) Hire(1, job, 30);
			Sortie(0, 1011);

			Until(() => Host.Screen().Contains("UIBattle_UnitHpBar(Clone)#4/Name = 魔王"));
			mbEnemyInput boss = Array.Find(Enemies(), e => e.Info.m_Job == eEnemyType.Boss);
			mbUnitInput[] units = Units();
			int[] last = Array.ConvertAll(units, u => u.HP);
			Until(() =>
			{
				int[] now = Array.ConvertAll(units, u => u.HP);
				bool all = true;
				for (int i = 0; i < now.Length; i++) all &= now[i] <= last[i] - 2 * boss.Int;
				last = now;
				return all;
			});
			Assert.True(boss.HP * 100 < boss.MaxHP * 60);
		}

		[Fact]
		public void TheBombHitsEveryEnemyAndSpendsTheTicketAndDoesNothingWithout()
		{
			Game.Boot();
			Game.Param.Player.addAdsReward();
			Sortie(1001);
			Until(() => Enemies().Length == 2);

			Assert.Contains("button Canvas/BombButton (on)", Host.Screen());
			mbEnemyInput[] enemies = Enemies();
			Assert.Null(Host.Tap("Canvas/BombButton"));
			Host.Frames(90);

			Assert.All(enemies, e => Assert.Equal(0, e.HP));
			Assert.False(Game.Param.Player.BombTicket);
			Assert.Contains("button Canvas/BombButton (off)", Host.Screen());

			Game.Boot();
			Sortie(1001);
			Until(() => Enemies().Length == 2);

			Assert.DoesNotContain("BombButton", Host.Screen());
			Assert.Equal("no active object Canvas/BombButton\n", Host.Tap("Canvas/BombButton"));
			Host.Frames(90);
			Assert.All(Enemies(), e => Assert.Equal(e.MaxHP, e.HP));
		}

		[Fact]
		public void FastForwardAndNormalSpeedSetTheTimeScaleAndTheNextStageKeepsTheChoice()
		{
			Game.Boot();
			Hire(1, eUnitJob.Warrior, 30);
			Sortie(1001, 1001);
			Until(() => Array.Exists(UnityEngine.Object.FindObjectsOfType(typeof(mbUnitInput)), u => ((mbUnitInput)u).transform.localPosition.x < 150f));

			Assert.Null(Host.Tap("Canvas/FastForwardButton"));
			Assert.Equal(2f, Time.timeScale);
			Assert.True(Game.Param.Player.IsFastForward);
			Assert.DoesNotContain("FastForwardButton", Host.Screen());

			Until(() => Time.timeScale == 1f);
			Until(() => Time.timeScale == 2f);
			Assert.Equal("Battle", Host.SceneName);
			Assert.Null(Host.Tap("Canvas/NormalSpeedButton"));
			Assert.Equal(1f, Time.timeScale);
			Assert.False(Game.Param.Player.IsFastForward);
			Assert.Contains("button Canvas/FastForwardButton (on)", Host.Screen());
		}
	}
}
