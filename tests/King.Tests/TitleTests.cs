using UnityEngine.Hosting;
using Xunit;

namespace King.Tests
{
	public class TitleTests
	{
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
			Game.Boot(null, ("StageDiff", 0), ("OpenDiffEasy", 1), ("OpenDiffNormal", 1), ("OpenDiffHard", 0));
			string screen = Host.Execute("tap " + Title + "Title/TapScreen");

			Assert.Contains("button " + Title + "DiffSelect/Panel/Easy (on)", screen);
			Assert.Contains("button " + Title + "DiffSelect/Panel/Hard (off)", screen);
			Assert.Contains("not interactable", Host.Execute("tap " + Title + "DiffSelect/Panel/Hard"));

			screen = Host.Execute("tap " + Title + "DiffSelect/Panel/Normal");
			Assert.Contains("button Canvas/UICommonConfirmDlg(Clone)/Panel/Yes (on)", screen);
			screen = Host.Execute("tap Canvas/UICommonConfirmDlg(Clone)/Panel/No");
			Assert.Equal(0, Game.Param.Player.StageDiff);
			Assert.StartsWith("scene Title", screen);
			Assert.DoesNotContain("UICommonConfirmDlg", screen);

			Host.Execute("tap " + Title + "DiffSelect/Panel/Normal");
			screen = Host.Execute("tap Canvas/UICommonConfirmDlg(Clone)/Panel/Yes");
			Assert.Equal(2, Game.Param.Player.StageDiff);
			Assert.StartsWith("scene Home", screen);
		}
	}
}
