using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
		const string Top = "Canvas/UIHomeTop(Clone)/Buttons/";
		const string World = "Canvas/UIHomeWorld(Clone)/";

		// Home takes the battle data when it has run; a battle left halfway must not hand it on.
		public void Dispose()
		{
			mbSceneControllerHome.BattleData = null;
		}

		// Sorties parties 0, 1 ... to the points as Home does, then loads "Battle".
		private static cBattleData Sortie(params uint[] points)
		{
			cPlayer player = Game.Param.Player;
			// Party i goes to points[i], and the tests pass 0 to keep a party out.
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

		// Home past the prologue and the help pages, the parties paired with the points in order and the
		// sortie tapped, as the player types them; with the ticket, the gift from the gods comes first.
		private static string SortieFromHome(bool ticket, params (string, int)[] prefs)
		{
			Game.Home(null, Game.Seen.Concat(prefs).ToArray());
			if (ticket)
			{
				Game.Tap(Top + "MovieAds");
				Game.Tap("Canvas/UICommonConfirmDlg(Clone)/Panel/OK");
			}
			string screen = Game.Tap(Top + "Combat");
			// Parties are paired while Party i shows as an enabled button. The first disabled or
			// missing one ends the loop.
			for (int i = 1; screen.Contains("button " + World + "Parties/Party" + i + " (on)"); i++)
			{
				Game.Tap(World + "Parties/Party" + i);
				Game.Tap(World + "Map/Point" + i);
			}
			return Game.Tap(World + "Sortie");
		}

		/// <summary>
		/// Checks done before each frame and fails after 6000 frames, so a battle that never ends
		/// fails the test.
		/// </summary>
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
			// FindObjectsOfType returns Object[], so each element is cast.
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
			// The member arrays are copied before the battle, so later changes to the party lists
			// do not change what is checked.
			cUnit[] starters = (cUnit[])Game.Param.Player.GetUnitParty(0, false).m_UnitList.Clone();
			cUnit[] hired = (cUnit[])Game.Param.Player.GetUnitParty(1, false).m_UnitList.Clone();
			cBattleData data = Sortie(1011, 1001);

			// These waits run in order: the stage title, the opening talk, the loss at 1011, the
			// win at 1001, then the return to Home.
			Until(() => Host.Screen().Contains("StageName = Demon King's Castle (East)"));
			Until(() => Host.Screen().Contains("UIBattle_Talk(Clone)/Message = " + Game.Param.GetLocalizeText("BattleTalk_01_000")));
			Until(() => cSoundSource.LoadJingle("jingle_lose").Find("jingle_lose").isPlaying);
			Until(() => cSoundSource.LoadJingle("jingle_victory").Find("jingle_victory").isPlaying);
			Until(() => Host.SceneName == "Home");

			// m_isWin is indexed by party.
			Assert.False(data.m_isWin[0]);
			Assert.All(starters, u => Assert.True(u == null || u.isDead));
			Assert.True(data.m_isWin[1]);
			Assert.All(hired, u => Assert.False(u.isDead));
		}

		[Fact]
		public void APartyWithAnEmptyFirstSlotFightsWithAllAndKeepsEachDeath()
		{
			// The first hero stands in the party's last slot and the first slot is empty.
			Game.Boot(null, ("UnitOrderIndex_000", 3));
			cUnit[] starters = (cUnit[])Game.Param.Player.GetUnitParty(0, false).m_UnitList.Clone();
			Assert.Null(starters[0]);
			cBattleData data = Sortie(1011);

			// All three heroes enter, though slot 0 is empty.
			Until(() => Units().Length == 3);
			Until(() => Host.SceneName == "Home");
			Assert.False(data.m_isWin[0]);
			Assert.All(starters, u => Assert.True(u == null || u.isDead));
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
			// Each frame compares every unit's HP with the frame before. The bomb is the frame
			// where all of them drop by at least twice the boss's Int, e.g. Int 15 means 30 or
			// more each.
			int[] last = Array.ConvertAll(units, u => u.HP);
			Until(() =>
			{
				int[] now = Array.ConvertAll(units, u => u.HP);
				bool all = true;
				for (int i = 0; i < now.Length; i++) all &= now[i] <= last[i] - 2 * boss.Int;
				last = now;
				return all;
			});
			// Integer form of HP/MaxHP < 60 %, with no rounding.
			Assert.True(boss.HP * 100 < boss.MaxHP * 60);
			Host.Frames(1);
			// The gauge prints the HP fraction with at most three decimals in the invariant
			// culture, e.g. 450/1000 prints "0.45".
			Assert.Contains("slider Canvas/HpGauges/UIBattle_UnitHpBar(Clone)#4/Gauge = " + ((float)boss.HP / boss.MaxHP).ToString("0.###", CultureInfo.InvariantCulture) + "\n", Host.Screen());
		}

		[Fact]
		public void AnEnemyEnteringLateLeavesTheBossItsHalfHpTalk()
		{
			Game.Boot();
			foreach (var job in new[] { eUnitJob.Warrior, eUnitJob.Warrior, eUnitJob.Magician, eUnitJob.Priest }) Hire(1, job, 30);
			// The boss heads the castle's list and its two Zako enter a second after the start.
			var entries = Game.Param.GetEnemyEntryList(1011).m_EnemyEntry;
			// The list is reversed in place, so the last entry after Reverse is the one delayed.
			entries.Reverse();
			entries[entries.Count - 1].m_EntryTime = 100;
			Sortie(0, 1011);

			Until(() => Enemies().Length == 5);
			Until(() => Host.Screen().Contains("UIBattle_Talk(Clone)/Message = " + Game.Param.GetLocalizeText("BattleTalk_02_000")));
		}

		[Fact]
		public void TheBossBombsOnceAtEachMarkThoughKnockedBackAndNotOnceDead()
		{
			Game.Boot();
			for (int i = 0; i < 4; i++) Hire(1, eUnitJob.Magician, 30);
			// The ticket puts the bomb button on screen for the second half of the test.
			Game.Param.Player.BombTicket = true;
			Sortie(0, 1011);

			Until(() => Host.Screen().Contains("UIBattle_UnitHpBar(Clone)#4/Name = 魔王"));
			mbEnemyInput boss = Array.Find(Enemies(), e => e.Info.m_Job == eEnemyType.Boss);
			mbUnitInput[] units = Units();
			// The party knocks the boss back during its first beam; each mark (60 %, 30 %) starts one bomb.
			string states = "";
			var marks = new List<int>();
			Until(() =>
			{
				// A mark is recorded once when the boss enters Bomb. Integer division floors it,
				// e.g. 590/1000 gives 59.
				if (boss.moveState == eMoveState.Bomb && !states.EndsWith(" Bomb")) marks.Add(boss.HP * 100 / boss.MaxHP);
				// Each state is appended once per change, so " Bomb KnockBack" means a knockback
				// came straight after a bomb.
				if (!states.EndsWith(" " + boss.moveState)) states += " " + boss.moveState;
				return marks.Count == 2;
			});
			Assert.Contains(" Bomb KnockBack", states);
			Assert.True(marks[0] < 60 && marks[1] < 30, string.Join(",", marks));

			// The god's bomb kills the boss while its beam plays: it stays dead and its bomb never falls.
			Host.Tap("Canvas/BombButton");
			Until(() => boss.moveState != eMoveState.Bomb);
			Assert.Equal(eMoveState.Dead, boss.moveState);
			int[] last = Array.ConvertAll(units, u => u.HP);
			Until(() =>
			{
				Assert.Equal(eMoveState.Dead, boss.moveState);
				// While the dead boss is still on the field, no unit may lose HP. The loop ends
				// when Unity reports the destroyed boss as null.
				Assert.All(units, u => Assert.True(u.HP >= last[Array.IndexOf(units, u)]));
				last = Array.ConvertAll(units, u => u.HP);
				return boss == null;
			});
		}

		[Fact]
		public void AHealThatLandsAfterItsTargetDiedDoesNotRaiseIt()
		{
			Game.Boot();
			Sortie(2003);

			Until(() => Array.Exists(Units(), u => u.GetUnitName() == "Edward"));
			mbUnitInput warrior = Array.Find(Units(), u => u.GetUnitName() == "Edward");
			bool dead = false;
			Until(() =>
			{
				// Once Edward reaches 0 HP, a heal landing later must leave him at 0 until his
				// object is gone.
				if (dead) Assert.Equal(0, warrior.HP);
				dead |= warrior.HP == 0;
				return warrior == null;
			});
		}

		[Fact]
		public void TheBombHitsEveryEnemyAndSpendsTheTicketAndDoesNothingWithout()
		{
			string screen = SortieFromHome(true);
			mbEnemyInput[] enemies = Enemies();
			Assert.StartsWith("scene Battle", screen);
			Assert.Contains("button Canvas/BombButton (on)", screen);
			// The first point's two enemies are all the bomb has to hit.
			Assert.Equal(2, enemies.Length);

			screen = Host.Execute("tap Canvas/BombButton");
			Assert.StartsWith("scene Battle", screen);
			Assert.Contains("button Canvas/BombButton (off)", screen);
			Assert.All(enemies, e => Assert.Equal(0, e.HP));
			Assert.False(Game.Param.Player.BombTicket);
			// The battle must be back in Home within 7200 frames.
			Assert.StartsWith("scene Home", Host.Execute("frames 7200"));

			screen = SortieFromHome(false);
			Assert.DoesNotContain("BombButton", screen);
			// Without the ticket the button is inactive, so the tap finds nothing and every enemy
			// keeps full HP.
			Assert.StartsWith("no active object Canvas/BombButton\nscene Battle", Host.Execute("tap Canvas/BombButton"));
			Assert.All(Enemies(), e => Assert.Equal(e.MaxHP, e.HP));
		}

		[Fact]
		public void FastForwardAndNormalSpeedSetTheTimeScaleAndTheNextStageKeepsTheChoice()
		{
			// The third hero leads the second party.
			SortieFromHome(false, ("UnitPartyIndex_002", 1), ("UnitOrderIndex_002", 0));

			string screen = Host.Execute("tap Canvas/FastForwardButton");
			Assert.StartsWith("scene Battle", screen);
			Assert.Contains("button Canvas/NormalSpeedButton (on)", screen);
			// Fast forward doubles the time scale and stores the choice on the player.
			Assert.Equal(2f, Time.timeScale);
			Assert.True(Game.Param.Player.IsFastForward);

			// The scale drops to 1 between stages and returns to 2 on the next one without a tap.
			Until(() => Time.timeScale == 1f);
			Until(() => Time.timeScale == 2f);
			screen = Host.Execute("tap Canvas/NormalSpeedButton");
			Assert.StartsWith("scene Battle", screen);
			Assert.Contains("button Canvas/FastForwardButton (on)", screen);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(Game.Param.Player.IsFastForward);
			Assert.StartsWith("scene Home", Host.Execute("frames 7200"));
		}
	}
}
