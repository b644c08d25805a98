/*
 * Plays the Home world through turn ends, hiring, parties, the city's market, sorties and the
 * results Home reports after a battle. Fought skips the battle itself: it builds a cBattleData,
 * stores it in the static mbSceneControllerHome.BattleData and reloads Home, which reports the
 * outcome, updates points, money and turn, and leaves BattleData null. Report taps the result
 * screen until it closes, so one string holds every page. Each case starts a fresh save from
 * Game.Seen plus its own prefs.
 */
using System.Linq;
using King.Common;
using King.Home;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;
using Xunit;

namespace King.Tests
{
	public class HomeWorldTests
	{
		const string Result = "Canvas/UIHomeResult(Clone)/";
		const string Top = "Canvas/UIHomeTop(Clone)/Buttons/";
		const string World = "Canvas/UIHomeWorld(Clone)/";
		const string Audition = "Canvas/UIHomeAudition(Clone)/";
		const string City = "Canvas/UIHomeFacility(Clone)/";
		const string List = "Canvas/UIHomeUnitList(Clone)/";
		const string Slot = List + "Party/Slot1/UIHomePartyThumb(Clone)/";
		const string Confirm = "Canvas/UICommonConfirmDlg(Clone)/Panel/";
		const string Talk = "Canvas/UIBattle_Talk(Clone)/";

		static string Text(string key) { return Game.Text(key); }

		/// <summary>
		/// Builds one report line exactly as the screen prints it, newline included, so a match
		/// cannot be a prefix of a longer line.
		/// </summary>
		static string Line(string key, params object[] args) { return "text " + Result + "Message = " + string.Format(Text(key), args) + "\n"; }

		static cPlayer Player { get { return Game.Param.Player; } }

		static string Home(params (string, int)[] prefs)
		{
			return Game.Home(null, Game.Seen.Concat(prefs).ToArray());
		}

		static string Tap(string path) { return Game.Tap(path); }

		// Taps through the turn-end report; returns every screen it showed.
		static string Report(string screen)
		{
			string all = screen;
			// The 40-tap limit ends the loop even if the report never closes; the screens are
			// joined because each page replaces the one before it.
			for (int i = 0; i < 40 && screen.Contains(Result + "TapScreen"); i++)
			{
				screen = Tap(Result + "TapScreen");
				all += screen;
			}
			return all;
		}

		// Ends the turn from the top: the world map's sortie with no party paired.
		static string EndTurn()
		{
			Tap(Top + "Combat");
			// With no party paired to a point, the sortie sends nobody and goes straight to the
			// turn-end report.
			return Report(Tap(World + "Sortie"));
		}

		// Taps the sortie and runs the frames up to the battle's scene, not into the battle.
		static void Sortie()
		{
			// Host.Tap starts the sortie, then at most 600 single frames run until Battle is the
			// current scene, stopping before any of the battle plays.
			Host.Tap(World + "Sortie");
			for (int i = 0; i < 600 && Host.SceneName != "Battle"; i++) Host.Frames(1);
		}

		// The first party sent to the point, and the battle's end as it leaves it: then Home loads.
		static string Fought(uint point, bool won = true, bool died = false)
		{
			Player.GetUnitParty(0).CombatPointID = point;
			var data = new cBattleData();
			data.SetData();
			data.m_isWin[0] = won;
			// The null check skips empty party slots; with died set, every member is dead before
			// Home reads the result.
			if (died) foreach (cUnit unit in Player.GetUnitParty(0).m_UnitList) unit?.SetDead(true);
			// Home reads this static when it loads; the cases assert it is null again after the
			// report.
			mbSceneControllerHome.BattleData = data;
			SceneManager.LoadScene("Home");
			return Host.Settle();
		}

		[Fact]
		public void ASortieWithNoPartyEndsTheTurnWithTheReport()
		{
			// East Village is held and the first hero is 10 exp short of level 2.
			Home(("BattlePointTeam_000", 1), ("UnitExp_000", 90));
			string name = Player.GetUnitList(false)[0].Name;
			Tap(Top + "Combat");
			string screen = Tap(World + "Sortie");

			Assert.StartsWith("scene Home", screen);
			Assert.Contains(Line("ResultReport_Head"), screen);
			string report = Report(screen);
			Assert.Contains(Line("ResultReport_Study", name), report);
			// The tax is 300 plus 500, so the money goes from 10000 to 10800.
			Assert.Contains(Line("ResultReport_tax", 300 + 500), report);
			Assert.Contains(Line("ResultReport_end"), report);
			Assert.Equal(10800, Player.Money);
			Assert.Equal(2, Player.Turn);
			Assert.Equal(2, PlayerPrefs.GetInt("PlayerTurn"));
			// After the turn end the candidate list holds five heroes and the Audition button is
			// on.
			Assert.Equal(5, Player.GetUnitList(true).Count);
			Assert.Contains("button " + Top + "Audition (on)", report);
		}

		[Fact]
		public void HiringPaysTheCostAndADearerCandidateCannotBeHired()
		{
			Home(("PlayerMoney", 1500));
			// A turn end first fills the candidate list, as the case above shows.
			EndTurn();
			int employed = Game.Param.Record.GetRecord(eRecord.TotalEmployUnitCount);
			cUnit[] candidates = Player.GetUnitList(true).ToArray();
			int cost = candidates[0].EmployCost();
			Tap(Top + "Audition");

			string screen = Tap(Audition + "Hire");
			Assert.Contains(string.Format(Text("HomeAuditionConfirmText"), candidates[0].Name, cost), screen);
			screen = Tap(Confirm + "Yes");
			Assert.True(candidates[0].isEmploy);
			Assert.Equal(1500 - cost, Player.Money);
			Assert.Equal(4, Player.GetUnitList(false).Count);
			Assert.Contains("text " + Audition + "Header/UnitCount = 4/20", screen);
			// After a hire, Hire is off for the shown candidate and the count reads 4/20.
			Assert.Contains("button " + Audition + "Hire (off)", screen);
			Assert.Equal(employed + 1, Game.Param.Record.GetRecord(eRecord.TotalEmployUnitCount));
			Assert.Equal(1500 - cost, PlayerPrefs.GetInt("PlayerMoney"));

			Tap(Audition + "Right");
			// Right moves to the next candidate, whose cost is above the money left, so only the
			// warning with OK appears and nothing changes.
			Assert.True(candidates[1].EmployCost() > Player.Money);
			screen = Tap(Audition + "Hire");
			Assert.Contains(string.Format(Text("HomeAuditionConfirmWarningText"), candidates[1].Name, candidates[1].EmployCost()), screen);
			Assert.DoesNotContain(Confirm + "Yes", screen);
			Tap(Confirm + "OK");
			Assert.False(candidates[1].isEmploy);
			Assert.Equal(1500 - cost, Player.Money);
		}

		[Fact]
		public void APartyFormedIsKeptAfterLeavingTheScreen()
		{
			Home();
			cUnit unit = Player.GetUnitList(false)[0];
			Tap(Top + "Party");
			// Tapping the slot thumb opens the list for that slot; Tab2 picks the second party,
			// and tapping the list puts the first hero in its first slot.
			Tap(Slot + "Thumb");
			Tap(List + "Party/Tab2");
			string screen = Tap(List + "ScrollView/Grid/UIHomeUnitListItem(Clone)/Thumb");
			Assert.Contains("text " + Slot + "Name = " + unit.Name, screen);
			Assert.Equal(unit, Player.GetUnitParty(1).m_UnitList[0]);

			Tap(List + "Header/Back");
			screen = Tap(Top + "Party");
			// On returning, the first party shows again without that hero and has 2 members, while
			// Tab2 still shows the hero.
			Assert.DoesNotContain("text " + Slot + "Name = " + unit.Name, screen);
			Assert.Equal(2, Player.GetUnitParty(0).GetUnitCount());
			screen = Tap(List + "Party/Tab2");
			Assert.Contains("text " + Slot + "Name = " + unit.Name, screen);
			// The move is saved at once, as party index 1 and order 0.
			Assert.Equal(1, PlayerPrefs.GetInt("UnitPartyIndex_000"));
			Assert.Equal(0, PlayerPrefs.GetInt("UnitOrderIndex_000"));
		}

		[Fact]
		public void InvestingPaysAndTheLevelRisesAtTheTurnEnd()
		{
			Home();
			Tap(Top + "City");
			string screen = Tap(City + "Facilities/Market/Invest");
			Assert.Contains(string.Format(Text("HomeInvestConfirmText_Market"), Text("FacilityName_000"), 1000), screen);
			Tap(Confirm + "Yes");
			screen = Tap(Confirm + "OK");
			Assert.Equal(9000, Player.Money);
			Assert.Contains("text " + City + "Header/Money = 9000", screen);
			Assert.Contains("text " + City + "Facilities/Market/Investing/Label = ", screen);
			// The space after Invest matches only the Invest button's own line, not the path of
			// the Investing label.
			Assert.DoesNotContain(City + "Facilities/Market/Invest ", screen);
			Assert.Equal(1, PlayerPrefs.GetInt("FacilityExecInvest_000"));

			// The weapon list greys what the shop's level does not sell yet.
			screen = Tap(City + "Weapons");
			// The first weapon is listed plainly while the second sits inside a colour tag that
			// greys it, and the newline appears escaped as a backslash and n.
			Assert.Contains(Text("WeaponName_10101") + "  200G\\n<color=#4C4D4DFF>" + Text("WeaponName_10102") + "  400G</color>", screen);
			Tap("Canvas/UICommonScrollTextDlg(Clone)/Panel/Close");

			Tap(City + "Header/Back");
			// The level rises at the turn end rather than on payment: the report names the
			// facility, and level 2 is saved.
			Assert.Contains(Line("ResultReport_Facility01", Text("FacilityName_000")), EndTurn());
			Assert.Equal(2, Player.Market.Level);
			Assert.Equal(2, PlayerPrefs.GetInt("FacilityLevel_000"));
			screen = Tap(Top + "City");
			Assert.Contains("text " + City + "Facilities/Market/Level = " + string.Format(Text("CommonLevel"), 2), screen);
			// After the rise, Invest is on again for the next level.
			Assert.Contains("button " + City + "Facilities/Market/Invest (on)", screen);
		}

		[Fact]
		public void ASortieChecksTheCostThenStoresTheBattleAndLoadsIt()
		{
			Home(("PlayerMoney", 500));
			cUnitParty party = Player.GetUnitParty(0);
			Tap(Top + "Combat");
			Tap(World + "Parties/Party1");
			string screen = Tap(World + "Map/Point1");
			Assert.Contains("text " + World + "Map/Point1/Flag/Num = 1", screen);
			Assert.Contains("text " + World + "Header/Cost = " + party.GetCost(), screen);
			// 500 is below the party's cost, so the sortie shows the shortage message and stores
			// no battle.
			Assert.True(party.GetCost() > 500);
			screen = Tap(World + "Sortie");
			Assert.Contains("text " + Confirm + "Message = " + Text("CommonShortageMoney"), screen);
			Tap(Confirm + "OK");
			Assert.Null(mbSceneControllerHome.BattleData);
			Tap(World + "Header/Back");

			// The gift from the gods pays for the sortie.
			Tap(Top + "MovieAds");
			Tap(Confirm + "OK");
			Tap(Top + "Combat");
			// Tapping the point before the party pairs them just as party before point does.
			Tap(World + "Map/Point1");
			Tap(World + "Parties/Party1");
			Sortie();
			Assert.Equal("Battle", Host.SceneName);
			cBattleData data = mbSceneControllerHome.BattleData;
			// The battle data holds the first party at point 1001 in slot 0 and nothing in slot 1.
			Assert.Equal(1001u, data.BattlePointID(0));
			Assert.Same(party, data.m_EntryParty[0]);
			Assert.Null(data.m_EntryParty[1]);
			Assert.Equal(1001u, data.m_EntryEnemy[0].m_BattlePointID);

			// The battle is fought to its end and Home's report shows the point taken.
			for (int i = 0; i < 36000 && Host.SceneName != "Home"; i++) Host.Frames(1);
			Assert.True(data.m_isWin[0]);
			Assert.Contains(Line("ResultReport_BattlePoint02", Text("BattlePointName_1001")), Report(Host.Settle()));
		}

		[Fact]
		public void TheMapShowsThePointsOfTheDifficulty()
		{
			Home(("StageDiff", 3));
			string screen = Tap(Top + "Combat");
			// At StageDiff 3 the map shows point 3001 and castle 3011.
			Assert.Contains("text " + World + "Map/Point1/Name = " + Text("BattlePointName_3001"), screen);
			Assert.Contains("text " + World + "Map/Castle/Name = " + Text("BattlePointName_3011"), screen);
		}

		[Fact]
		public void AWonPointTurnsToThePlayerAtTheTurnEnd()
		{
			Home();
			int cost = Player.GetUnitParty(0).GetCost();
			string report = Report(Fought(1001));

			Assert.Contains(Line("ResultReport_BattlePoint02", Text("BattlePointName_1001")), report);
			Assert.Contains(Line("ResultReport_Booty", 1, 600), report);
			Assert.Contains(Line("ResultReport_tax", 300 + 500), report);
			Assert.Equal(eTeam.Player, Game.Param.GetBattlePoint(1001).Team);
			Assert.Equal((int)eTeam.Player, PlayerPrefs.GetInt("BattlePointTeam_000"));
			// The player pays the party's cost and gets back only the 800 tax, while the first
			// hero is paid 200.
			Assert.Equal(10000 - cost + 800, Player.Money);
			Assert.Equal(200, Player.GetUnitList(false)[0].Money);
			Assert.Equal(2, Player.Turn);
			Assert.Null(mbSceneControllerHome.BattleData);

			// A held point is no longer a target.
			string screen = Tap(Top + "Combat");
			// Point1, now held, is off as a target while Point2 is on.
			Assert.Contains("button " + World + "Map/Point1 (off)", screen);
			Assert.Contains("button " + World + "Map/Point2 (on)", screen);
		}

		[Fact]
		public void AWinWhoseWholePartyDiedTakesThePointAndSharesNoBooty()
		{
			// The last hero and the last enemy fall together: the battle counts it a win.
			Home();
			string report = Report(Fought(1001, true, true));

			// With the whole party dead the booty line shows 0, yet the point is taken and the
			// turn advances.
			Assert.Contains(Line("ResultReport_Booty", 1, 0), report);
			Assert.Contains(Line("ResultReport_end"), report);
			Assert.Equal(eTeam.Player, Game.Param.GetBattlePoint(1001).Team);
			Assert.Equal(2, Player.Turn);
			Assert.Equal(2, PlayerPrefs.GetInt("PlayerTurn"));
		}

		[Fact]
		public void TakingTheLastPointOpensTheBossCastleAndItsTalkPlaysOnce()
		{
			// With the first two points already held, winning 1003 opens the boss castle and ends
			// the turn with the boss line.
			Home(("BattlePointTeam_000", 1), ("BattlePointTeam_001", 1));
			string screen = Report(Fought(1003));
			Assert.Contains(Line("ResultReport_OpenBossCastle"), screen);
			Assert.Contains(Line("ResultReport_end_satan"), screen);
			// The boss talk has two pages, and each tap on its Screen advances it until it closes.
			Assert.Contains("text " + Talk + "Message = " + Text("BattleTalk_03_000") + "\n", screen);
			screen = Tap(Talk + "Screen");
			Assert.Contains("text " + Talk + "Message = " + Text("BattleTalk_03_001") + "\n", screen);
			screen = Tap(Talk + "Screen");
			Assert.DoesNotContain(Talk, screen);
			Assert.True(Game.Param.IsOpenBossCastle);
			Assert.Equal(1, PlayerPrefs.GetInt("OpenBossCastle"));
			Assert.True(King.Battle.cBattleTalkMan.isTalked("BattleTalk_03_"));
			// The talk is marked seen in memory and in bit 2 of the saved BattleEventFlag, so the
			// next turn end does not play it again.
			Assert.NotEqual(0, PlayerPrefs.GetInt("BattleEventFlag") & 2);

			screen = EndTurn();
			Assert.DoesNotContain(Talk, screen);
			screen = Tap(Top + "Combat");
			Assert.Contains("button " + World + "Map/Castle (on)", screen);
		}

		[Fact]
		public void WinningTheBossCastleClearsTheDifficultyAndGoesToTheEnding()
		{
			// This save is at turn 7, with the castle open and all three points held; winning 1011
			// moves to the Ending scene.
			Home(("PlayerTurn", 7), ("OpenBossCastle", 1), ("BattlePointTeam_000", 1), ("BattlePointTeam_001", 1), ("BattlePointTeam_002", 1));
			string screen = Fought(1011);
			screen = Report(screen);
			Assert.Contains(Line("ResultReport_BattlePoint02", Text("BattlePointName_1011")), screen);
			Assert.StartsWith("scene Ending", Host.Screen());

			// The clear opens Normal, marks it new, records 7 as the lowest clear turn and saves
			// StageDiff as 0.
			Assert.True(Player.IsOpenDiff[(int)eDiff.Normal]);
			Assert.True(Player.IsNewDiff);
			Assert.Equal(1, PlayerPrefs.GetInt("OpenDiffNormal"));
			Assert.Equal(0, PlayerPrefs.GetInt("StageDiff"));
			Assert.Equal(1, PlayerPrefs.GetInt("Record_000"));
			Assert.Equal(7, Game.Param.Record.GetRecord(eRecord.ClearTurnMin));
			Assert.Equal(7, PlayerPrefs.GetInt("Record_007"));
			// The map and the turn start again and the boss castle is closed; the heroes stay.
			Assert.All(Game.Param.GetBattlePointListAll(), p => Assert.Equal(eTeam.Enemy, p.Team));
			Assert.Equal((int)eTeam.Enemy, PlayerPrefs.GetInt("BattlePointTeam_000"));
			Assert.Equal(0, PlayerPrefs.GetInt("OpenBossCastle"));
			Assert.Equal(3, Player.GetUnitList(false).Count);
			Assert.Equal(0, PlayerPrefs.GetInt("ShowPrologue"));
			Assert.Equal(0, PlayerPrefs.GetInt("PlayerTurn"));
			Assert.Null(mbSceneControllerHome.BattleData);
		}

		[Fact]
		public void ALostBattleStillCostsThePartyAndLeavesThePointToTheEnemy()
		{
			Home();
			int cost = Player.GetUnitParty(0).GetCost();
			string report = Report(Fought(1001, false));

			Assert.DoesNotContain(Line("ResultReport_BattlePoint02", Text("BattlePointName_1001")), report);
			// A sortie collects the market's tax even with no point held.
			Assert.Contains(Line("ResultReport_tax", 500), report);
			Assert.Equal(eTeam.Enemy, Game.Param.GetBattlePoint(1001).Team);
			// The party's cost is paid and only 500 tax comes back; the first hero gets nothing
			// and the turn still advances.
			Assert.Equal(10000 - cost + 500, Player.Money);
			Assert.Equal(0, Player.GetUnitList(false)[0].Money);
			Assert.Equal(2, Player.Turn);
		}

		[Fact]
		public void CancellingAPairingKeepsTheOthersPairedForTheSortie()
		{
			// The third hero leads the second party.
			Home(("UnitPartyIndex_002", 1), ("UnitOrderIndex_002", 0));
			Tap(Top + "Combat");
			Tap(World + "Parties/Party1");
			Tap(World + "Map/Point1");
			Tap(World + "Parties/Party2");
			string screen = Tap(World + "Map/Point2");
			Assert.Contains("text " + World + "Map/Point2/Flag/Num = 2", screen);
			// The header cost is the sum of the costs of both paired parties.
			Assert.Contains("text " + World + "Header/Cost = " + (Player.GetUnitParty(0).GetCost() + Player.GetUnitParty(1).GetCost()), screen);

			// Tapping a paired point again cancels that pairing: its flag disappears and the cost
			// drops to the second party's.
			screen = Tap(World + "Map/Point1");
			Assert.DoesNotContain(World + "Map/Point1/Flag", screen);
			Assert.Contains("text " + World + "Map/Point2/Flag/Num = 2", screen);
			Assert.Contains("text " + World + "Header/Cost = " + Player.GetUnitParty(1).GetCost(), screen);
			Sortie();
			cBattleData data = mbSceneControllerHome.BattleData;
			Assert.Equal(1002u, data.BattlePointID(0));
			// The remaining pairing moves to slot 0, with the second party at point 1002 and slot
			// 1 empty.
			Assert.Same(Player.GetUnitParty(1), data.m_EntryParty[0]);
			Assert.Null(data.m_EntryParty[1]);
		}
	}
}
