/*
 * Plays the Home scene through the Host's text screens. Each tap returns lines such as "text
 * <path> = <value>" and "button <path> (on|off)", and the assertions check the UI, the player
 * model and the saved PlayerPrefs together. Every case boots a fresh save with the progress in
 * Seen plus its own prefs, so the prologue and most help pages are skipped unless a case resets
 * their flags. The cases cover the prologues, first-visit help, the unit list and long press,
 * dismissing, reviving, salaries, the movie ad, options and reloading a save.
 */
using System.Linq;
using System.Reflection;
using King.Common;
using King.Home;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Hosting;
using Xunit;

namespace King.Tests
{
	public class HomeTests
	{
		const string Result = "Canvas/UIHomeResult(Clone)/";
		const string Top = "Canvas/UIHomeTop(Clone)/";
		const string List = "Canvas/UIHomeUnitList(Clone)/";
		/// <summary>
		/// Item with no suffix matches the first list item; a "#n" suffix picks the item at index
		/// n, which the cases pair with GetUnitList(false)[n].
		/// </summary>
		const string Item = List + "ScrollView/Grid/UIHomeUnitListItem(Clone)";
		const string Thumb = List + "Party/Slot1/UIHomePartyThumb(Clone)/";
		const string Confirm = "Canvas/UICommonConfirmDlg(Clone)/Panel/";
		const string Help = "Canvas/UICommonScrollTextDlg(Clone)/Panel/";
		const string Option = "Canvas/UIHomeOption(Clone)/";

		// Saved progress past the prologue and every help page but the ones a test looks at.
		static readonly (string, int)[] Seen = { ("ShowFirstPrologue", 1), ("ShowPrologue", 1), ("ShowTuto_0", 1), ("ShowTuto_1", 1), ("ShowTuto_3", 1) };

		static string Text(string key) { return Game.Text(key); }

		static cPlayer Player { get { return Game.Param.Player; } }

		static string Home(string dir = null, params (string, int)[] prefs)
		{
			// Boot writes the prefs in order, so a pair given here after Seen overrides the same
			// key from Seen, as ("ShowTuto_0", 0) does.
			return Game.Home(dir, Seen.Concat(prefs).ToArray());
		}

		static string Tap(string path) { return Game.Tap(path); }

		// Answers the confirm dialog and closes the message that follows.
		static string Yes() { Tap(Confirm + "Yes"); return Tap(Confirm + "OK"); }

		[Fact]
		public void TheFirstRunPlaysThePrologueAndSavesTheFlag()
		{
			Game.Boot();
			// Game.Boot with no prefs starts from a new save folder, so the title tap begins the
			// first prologue.
			string screen = Tap("Canvas/UITitle(Clone)/Title/TapScreen");
			// The first prologue has three pages, PrologueTalk_01_000 to 002, and a tap on the
			// result screen closes each one.
			for (int i = 0; i < 3; i++)
			{
				Assert.Contains("text " + Result + "Message = " + Text("PrologueTalk_01_00" + i), screen);
				screen = Tap(Result + "TapScreen");
			}

			// 10000 is the starting money, and both prologue flags are saved once the prologue
			// ends.
			Assert.Contains("text " + Top + "Header/Money = 10000", screen);
			Assert.Equal(1, PlayerPrefs.GetInt("ShowFirstPrologue"));
			Assert.Equal(1, PlayerPrefs.GetInt("ShowPrologue"));
		}

		[Fact]
		public void AfterAClearTheSecondProloguePlays()
		{
			// ShowFirstPrologue is already 1 from Seen and ShowPrologue is 0, so the second
			// prologue plays instead of the first, and two taps close it.
			string screen = Home(null, ("ShowPrologue", 0));

			Assert.Contains("text " + Result + "Message = " + Text("PrologueTalk_02_000"), screen);
			Tap(Result + "TapScreen");
			screen = Tap(Result + "TapScreen");
			Assert.Contains("button " + Top + "Buttons/Unit (on)", screen);
			Assert.True(Player.IsShow_Prologue);
		}

		[Fact]
		public void TheTopShowsMoneyAndUnitsAndEachScreenHelpsOnTheFirstVisit()
		{
			string screen = Home(null, ("ShowTuto_0", 0), ("ShowTuto_1", 0));

			Assert.Contains("text " + Top + "Header/Money = 10000", screen);
			Assert.Contains("text " + Top + "Header/UnitCount = 3/20", screen);
			// Line breaks in the help text appear as a backslash and n in the screen text, so the
			// expected text is escaped the same way.
			Assert.Contains("text " + Help + "Scroll/Message = " + Text("HomeHelp_Top").Replace("\n", "\\n"), screen);
			screen = Tap(Help + "Close");
			Assert.Contains("text Canvas/UICommonMiniNavi(Clone)/Balloon/Text = " + Text("MIniNavi_throne_000"), screen);

			screen = Tap(Top + "Buttons/Unit");
			Assert.Contains("text " + Help + "Scroll/Message = " + Text("HomeHelp_Hero").Replace("\n", "\\n"), screen);
			// The flag is saved as soon as the help opens, which is why the second visit below
			// shows no help.
			Assert.Equal(1, PlayerPrefs.GetInt("ShowTuto_1"));
			Tap(Help + "Close");
			Tap(List + "Header/Back");
			screen = Tap(Top + "Buttons/Unit");
			Assert.DoesNotContain(Help, screen);
			Assert.Contains("text " + List + "Header/UnitCount = 3/20", screen);
		}

		[Fact]
		public void TheListPrintsEachUnitAndALongPressOnAMemberOpensItsDetails()
		{
			Home();
			cUnit unit = Player.GetUnitList(false)[0];
			string screen = Tap(Top + "Buttons/Unit");

			Assert.Contains("text " + Item + "/Name = " + unit.Name, screen);
			Assert.Contains("text " + Item + "/Status/Job = " + unit.JobName, screen);
			// Cost prints as the unit's CombatCost followed by G.
			Assert.Contains("text " + Item + "/Status/Cost = " + unit.CombatCost() + "G", screen);

			Tap(List + "ListMode/Parties");
			// hold performs a long press on the party thumbnail, and that opens the member's
			// details in PopUp.
			screen = Host.Execute("hold " + Thumb + "Thumb 1");
			Assert.Contains("text " + List + "PopUp/UIHomeUnitListItem(Clone)/Name = " + unit.Name, screen);
			Assert.Contains("text " + List + "PopUp/UIHomeUnitListItem(Clone)/Status/HP = 体力 " + unit.FixdHP, screen);
			screen = Tap(List + "PopUp/Close");
			Assert.DoesNotContain(List + "PopUp/", screen);
		}

		[Fact]
		public void TapHandlersAddedAtRunTimeGetTheShortAndTheLongPress()
		{
			Home();
			Tap(Top + "Buttons/Unit");
			Tap(List + "ListMode/Parties");
			var tap = Object.FindObjectOfType<mbUIHomeUnitListItem>().GetComponentInChildren<mbUICommonLongAndShortTap>();
			// No persistent short-tap call, as a prefab without one gives.
			typeof(mbUICommonLongAndShortTap).GetField("m_ShortTapevent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tap, new UnityEvent());
			int shortTaps = 0, longTaps = 0;
			tap.AddShortTapEvent(() => shortTaps++);

			// The tap reaches the handler added at run time even though the persistent event was
			// replaced by an empty one.
			Tap(Item + "/Thumb");
			Assert.Equal(1, shortTaps);
			tap.AddLongTapEvent(() => longTaps++);
			Host.Execute("hold " + Item + "/Thumb 1");
			// The hold fires only the long-press handler, so the short count stays at 1.
			Assert.Equal((1, 1), (shortTaps, longTaps));
		}

		[Fact]
		public void DismissingAUnitAsksFirstThenRecordsAndSaves()
		{
			Home();
			Tap(Top + "Buttons/Unit");
			string name = Player.GetUnitList(false)[2].Name;

			// Item #2 is the third hero, whose name the confirm message quotes.
			string screen = Tap(Item + "#2/Info/Remove");
			Assert.Contains("text " + Confirm + "Message = " + string.Format(Text("HomeRemoveConfirmText"), name), screen);
			// No leaves the list at three heroes.
			Tap(Confirm + "No");
			Assert.Equal(3, Player.GetUnitList(false).Count);

			Tap(Item + "#2/Info/Remove");
			Tap(Confirm + "Yes");
			// Yes removes the hero and OK closes the message; the list then shows 2/20,
			// TotalRemoveUnitCount is 1 and UnitCount 2 is saved.
			screen = Tap(Confirm + "OK");
			Assert.Equal(2, Player.GetUnitList(false).Count);
			Assert.Contains("text " + List + "Header/UnitCount = 2/20", screen);
			Assert.DoesNotContain(Item + "#2/", screen);
			Assert.Equal(1, Game.Param.Record.GetRecord(eRecord.TotalRemoveUnitCount));
			Assert.Equal(2, PlayerPrefs.GetInt("UnitCount"));
		}

		[Fact]
		public void ReviveTakesTheCostAndThePartyReviveDoesItForEveryDeadMember()
		{
			// All three starting heroes are saved as dead.
			Home(null, ("UnitDead_000", 1), ("UnitDead_001", 1), ("UnitDead_002", 1));
			var units = Player.GetUnitList(false);
			string screen = Tap(Top + "Buttons/Unit");
			Assert.Contains("button " + Item + "/Info/Revival (on)", screen);
			// A dead hero offers Revival and no Reward.
			Assert.DoesNotContain(Item + "/Info/Reward", screen);

			Tap(Item + "/Info/Revival");
			Yes();
			Assert.False(units[0].isDead);
			// One revival takes exactly that hero's RevivalCost from the 10000.
			Assert.Equal(10000 - units[0].RevivalCost, Player.Money);

			screen = Tap(List + "ListMode/Parties");
			Assert.Contains("button " + List + "Party/ReviveAll (on)", screen);
			int money = Player.Money;
			screen = Tap(List + "Party/ReviveAll");
			// The party confirm quotes the sum of the two remaining costs, and paying it revives
			// both heroes at once.
			Assert.Contains(string.Format(Text("HomeRevivalAllConfirmText"), units[1].RevivalCost + units[2].RevivalCost), screen);
			screen = Yes();
			Assert.False(units[1].isDead || units[2].isDead);
			Assert.Equal(money - units[1].RevivalCost - units[2].RevivalCost, Player.Money);
			// With no dead member left, ReviveAll turns off and the third hero's dead flag is
			// saved as 0.
			Assert.Contains("button " + List + "Party/ReviveAll (off)", screen);
			Assert.Equal(0, PlayerPrefs.GetInt("UnitDead_002"));
		}

		[Fact]
		public void WithoutTheMoneyAUnitStaysDead()
		{
			Home(null, ("UnitDead_000", 1), ("PlayerMoney", 10));
			Tap(Top + "Buttons/Unit");
			string screen = Tap(Item + "/Info/Revival");

			// With 10 money the dialog offers only OK, so the hero stays dead and the money stays
			// at 10.
			Assert.Contains("button " + Confirm + "OK (on)", screen);
			Assert.DoesNotContain(Confirm + "Yes", screen);
			Tap(Confirm + "OK");
			Assert.True(Player.GetUnitList(false)[0].isDead);
			Assert.Equal(10, Player.Money);
		}

		[Fact]
		public void ASalaryMovesTheDifficultysFeeFromThePlayerToTheUnit()
		{
			// At StageDiff 2 the fee is 6000: 10000 - 6000 leaves the player 4000 and gives the
			// hero 6000.
			Home(null, ("StageDiff", 2));
			Tap(Top + "Buttons/Unit");
			cUnit unit = Player.GetUnitList(false)[1];

			string screen = Tap(Item + "#1/Info/Reward");
			Assert.Contains(string.Format(Text("HomeRewardConfirmText"), unit.Name, 6000), screen);
			screen = Yes();
			Assert.Equal(4000, Player.Money);
			Assert.Equal(6000, unit.Money);
			Assert.Contains("text " + Item + "#1/Status/Money = 6000G", screen);
			Assert.Contains("text " + List + "Header/Money = 4000", screen);

			screen = Tap(Item + "#1/Info/Reward");
			// A second payment to the same hero shows the warning with only OK and moves no money,
			// and 4000 is the saved amount.
			Assert.Contains(string.Format(Text("HomeRewardWarningText"), unit.Name, 6000), screen);
			Tap(Confirm + "OK");
			Assert.Equal(4000, Player.Money);
			Assert.Equal(4000, PlayerPrefs.GetInt("PlayerMoney"));
		}

		[Fact]
		public void TheMovieAdGivesItsRewardMoneyAndCountsUp()
		{
			string screen = Home();
			// The On child is present while the ad can still be watched.
			Assert.Contains("text " + Top + "Buttons/MovieAds/On = ", screen);

			screen = Tap(Top + "Buttons/MovieAds");
			Assert.Contains("text " + Confirm + "Message = " + string.Format(Text("HomeAdsRewardText"), 1000), screen);
			// The first ad pays 1000, taking the money from 10000 to 11000, and the count is saved
			// before the message closes.
			Assert.Equal(11000, Player.Money);
			Assert.Equal(1, PlayerPrefs.GetInt("AdsRewardCount"));
			screen = Tap(Confirm + "OK");
			Assert.Contains("text " + Top + "Header/Money = 11000", screen);

			Tap(Top + "Buttons/MovieAds");
			screen = Tap(Confirm + "OK");
			// The second ad pays 500, making 11500; after two ads the button shows Off and is
			// turned off.
			Assert.Equal(11500, Player.Money);
			Assert.Equal(2, Player.AdsRewardCount);
			Assert.Contains("text " + Top + "Buttons/MovieAds/Off = ", screen);
			Assert.Contains("button " + Top + "Buttons/MovieAds (off)", screen);
		}

		[Fact]
		public void OptionsShowHelpRecordsAndLicencePages()
		{
			// Record_004 saved as 2 shows on the records page as two dismissed heroes.
			Home(null, ("Record_004", 2));
			string screen = Tap(Top + "Buttons/Option");

			screen = Tap(Option + "OptionTop/Record");
			Assert.Contains("Heroes dismissed: 2", screen);
			Tap(Help + "Close");
			screen = Tap(Option + "OptionTop/License");
			Assert.Contains("text " + Help + "Scroll/Message = " + Text("TitleLicenseText").Replace("\n", "\\n"), screen);
			Tap(Help + "Close");

			screen = Tap(Option + "OptionTop/Help");
			// Help replaces the option top with the help top until its Back returns to it.
			Assert.DoesNotContain(Option + "OptionTop/", screen);
			screen = Tap(Option + "HelpTop/Combat");
			Assert.Contains("text " + Help + "Scroll/Message = " + Text("HomeHelp_WorldMap").Replace("\n", "\\n"), screen);
			Tap(Help + "Close");
			screen = Tap(Option + "HelpTop/Back");
			Assert.Contains("button " + Option + "OptionTop/Record (on)", screen);

			screen = Tap(Option + "Close");
			Assert.DoesNotContain(Option, screen);
			Assert.Contains("button " + Top + "Buttons/Option (on)", screen);
		}

		[Fact]
		public void ProgressIsAsLeftAfterQuitAndANewStart()
		{
			// Both boots use the same save folder, so the second start reads what the first run
			// saved.
			string dir = Game.NewSaveDir();
			Home(dir);
			Tap(Top + "Buttons/Unit");
			Tap(Item + "#2/Info/Remove");
			Yes();
			// Turn is set directly before the salary; after the restart the turn is still 4, the
			// first hero holds 3000 and the player has 7000.
			Player.Turn = 4;
			Tap(Item + "/Info/Reward");
			Yes();
			string[] names = Player.GetUnitList(false).Select(u => u.Name).ToArray();
			// quit returns null, since no screen is left.
			Assert.Null(Host.Execute("quit"));

			string screen = Game.Boot(dir);
			Assert.Equal(7000, Player.Money);
			Assert.Equal(4, Player.Turn);
			Assert.Equal(names, Player.GetUnitList(false).Select(u => u.Name).ToArray());
			Assert.Equal(3000, Player.GetUnitList(false)[0].Money);
			screen = Tap("Canvas/UITitle(Clone)/Title/TapScreen");
			// The dismissal saved earlier leaves two heroes after the restart.
			Assert.Contains("text " + Top + "Header/UnitCount = 2/20", screen);
		}
	}
}
