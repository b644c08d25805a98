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

		// Saved progress past the prologue and every help page.
		static readonly (string, int)[] Seen = { ("ShowFirstPrologue", 1), ("ShowPrologue", 1), ("ShowTuto_0", 1), ("ShowTuto_1", 1),
			("ShowTuto_2", 1), ("ShowTuto_3", 1), ("ShowTuto_4", 1), ("ShowTuto_5", 1) };

		static string Text(string key) { return Game.Param.GetLocalizeText(key); }

		static string Line(string key, params object[] args) { return "text " + Result + "Message = " + string.Format(Text(key), args) + "\n"; }

		static cPlayer Player { get { return Game.Param.Player; } }

		static string Home(params (string, int)[] prefs)
		{
			Game.Boot(null, Seen.Concat(prefs).ToArray());
			return Tap("Canvas/UITitle(Clone)/Title/TapScreen");
		}

		static string Tap(string path) { return Host.Execute("tap " + path); }

		// Taps through the turn-end report; returns every screen it showed.
		static string Report(string screen)
		{
			string all = screen;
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
			return Report(Tap(World + "Sortie"));
		}

		// The battle's end as it leaves it: each party won its point, then Home loads.
		static string Won(params (int party, uint point)[] wins)
		{
			foreach (var (party, point) in wins) Player.GetUnitParty(party).CombatPointID = point;
			var data = new cBattleData();
			data.SetData();
			for (int i = 0; i < wins.Length; i++) data.m_isWin[i] = true;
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
			Assert.Contains(Line("ResultReport_tax", 300 + 500), report);
			Assert.Contains(Line("ResultReport_end"), report);
			Assert.Equal(10800, Player.Money);
			Assert.Equal(2, Player.Turn);
			Assert.Equal(2, PlayerPrefs.GetInt("PlayerTurn"));
			Assert.Equal(5, Player.GetUnitList(true).Count);
			Assert.Contains("button " + Top + "Audition (on)", report);
		}

		[Fact]
		public void HiringPaysTheCostAndADearerCandidateCannotBeHired()
		{
			Home(("PlayerMoney", 1500));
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
			Assert.Contains("button " + Audition + "Hire (off)", screen);
			Assert.Equal(employed + 1, Game.Param.Record.GetRecord(eRecord.TotalEmployUnitCount));
			Assert.Equal(1500 - cost, PlayerPrefs.GetInt("PlayerMoney"));

			Tap(Audition + "Right");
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
			Tap(Slot + "Thumb");
			Tap(List + "Party/Tab2");
			string screen = Tap(List + "ScrollView/Grid/UIHomeUnitListItem(Clone)/Thumb");
			Assert.Contains("text " + Slot + "Name = " + unit.Name, screen);
			Assert.Equal(unit, Player.GetUnitParty(1).m_UnitList[0]);

			Tap(List + "Header/Back");
			screen = Tap(Top + "Party");
			Assert.DoesNotContain("text " + Slot + "Name = " + unit.Name, screen);
			Assert.Equal(2, Player.GetUnitParty(0).GetUnitCount());
			screen = Tap(List + "Party/Tab2");
			Assert.Contains("text " + Slot + "Name = " + unit.Name, screen);
			Assert.Equal(1, PlayerPrefs.GetInt("UnitPartyIndex_000"));
			Assert.Equal(0, PlayerPrefs.GetInt("UnitOrderIndex_000"));
		}
	}
}
