/*
 * Drives the title screen through Host commands. Boot and Execute return a text dump of the screen
 * with lines such as "button path (on)", and the tests check it with string asserts. Boot can take
 * saved values as name-value pairs. The tests cover a plain tap that goes Home, choosing a
 * difficulty once the difficulty flags are set, and calling the difficulty panel's direction
 * component directly.
 */
using King.Common;
using King.Title;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Effect = King.Common.mbUICommonDirection.eDirectionType;

namespace King.Tests
{
	public class TitleTests
	{
		/// <summary>
		/// Path prefix of the instantiated title UI under the canvas, shared by every query.
		/// </summary>
		const string Title = "Canvas/UITitle(Clone)/";

		[Fact]
		public void TapOnTheTitleGoesHomeAndHidesTheBanner()
		{
			string screen = Game.Boot();

			Assert.Contains("text " + Title + "Title/Logo = King", screen);
			Assert.Contains("button " + Title + "Title/TapScreen (on)", screen);
			Assert.Contains("text AdBanner = Banner ad (SmartBanner, Top)", screen);

			screen = Host.Execute("tap " + Title + "Title/TapScreen");

			Assert.StartsWith("scene Home", screen);
			Assert.DoesNotContain("AdBanner", screen);
		}

		[Fact]
		public void AfterAClearTheDifficultyIsChosenAndConfirmed()
		{
			// With StageDiff 0, Easy and Normal open and Hard closed, tapping the title shows the
			// difficulty select rather than going Home.
			Game.Boot(null, ("StageDiff", 0), ("OpenDiffEasy", 1), ("OpenDiffNormal", 1), ("OpenDiffHard", 0));
			string screen = Host.Execute("tap " + Title + "Title/TapScreen");

			Assert.Contains("button " + Title + "DiffSelect/Panel/Easy (on)", screen);
			Assert.Contains("button " + Title + "DiffSelect/Panel/Hard (off)", screen);
			// Tapping a button dumped as "(off)" returns a message rather than acting.
			Assert.Contains("not interactable", Host.Execute("tap " + Title + "DiffSelect/Panel/Hard"));

			screen = Host.Execute("tap " + Title + "DiffSelect/Panel/Normal");
			Assert.Contains("button Canvas/UICommonConfirmDlg(Clone)/Panel/Yes (on)", screen);
			// Choosing No leaves StageDiff at 0 and returns to Title with the dialog closed.
			screen = Host.Execute("tap Canvas/UICommonConfirmDlg(Clone)/Panel/No");
			Assert.Equal(0, Game.Param.Player.StageDiff);
			Assert.StartsWith("scene Title", screen);
			Assert.DoesNotContain("UICommonConfirmDlg", screen);

			Host.Execute("tap " + Title + "DiffSelect/Panel/Normal");
			screen = Host.Execute("tap Canvas/UICommonConfirmDlg(Clone)/Panel/Yes");
			// Confirming Normal with Yes stores 2 and moves to Home.
			Assert.Equal(2, Game.Param.Player.StageDiff);
			Assert.StartsWith("scene Home", screen);
		}

		[Fact]
		public void TheDifficultyPanelsDirectionKeepsItsArgumentsAndLeavesInputOn()
		{
			Game.Boot(null, ("StageDiff", 0), ("OpenDiffEasy", 1), ("OpenDiffNormal", 1), ("OpenDiffHard", 0));
			Host.Execute("tap " + Title + "Title/TapScreen");
			GameObject diff = Object.FindObjectOfType<mbUITitle>().m_DiffParentObj;
			var dir = diff.GetComponent<mbUICommonDirection>();
			Transform panel = diff.transform.GetChild(0);

			// Neither setting the first state to false nor skipping a direction of Effect.なし turns
			// off the event system, even after a frame passes.
			dir.setDirectionFirstState(false);
			Assert.True(cEventSystemManager.enableEventSystem);
			dir.setDirectionParam(Effect.なし, Effect.なし);
			dir.skipDirection(true);
			Host.Execute("frames 1");
			Assert.True(cEventSystemManager.enableEventSystem);

			// With the slide effect and 0f as the third argument, setting the first state to true
			// leaves the panel at x 0.
			dir.setDirectionParam(Effect.スライド_透明, Effect.スライド_透明, 0f);
			dir.setDirectionFirstState(true);
			Assert.Equal(0f, panel.localPosition.x);

			// After delayRunDirection(false, true, 0.1f) and 30 frames, the panel object is
			// inactive and gone from the dump.
			dir.setDirectionParam(Effect.スライド_透明, Effect.スライド_透明, 0.15f);
			dir.delayRunDirection(false, true, 0.1f);
			string screen = Host.Execute("frames 30");
			Assert.False(diff.activeSelf);
			Assert.DoesNotContain(Title + "DiffSelect/", screen);
		}
	}
}
