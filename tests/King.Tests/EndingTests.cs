/*
 * Runs the Ending scene from saved progress to the title: three report messages, a 22-page
 * epilogue whose music changes partway, then the difficulty buttons that the saved flags open.
 */
using TallaVio.AUSM;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;
using Xunit;

namespace King.Tests
{
	public class EndingTests
	{
		const string Main = "Canvas/UIEndingMain(Clone)/";
		const string Epilogue = "Canvas/UIEndingEpilogue(Clone)/";
		const string Title = "Canvas/UITitle(Clone)/";

		/// <summary>
		/// Loads the named bgm and reports whether its "loop" audio source is playing.
		/// </summary>
		static bool Playing(string bgm) { return cSoundSource.LoadBgm(bgm).GetAudioSource("loop").isPlaying; }

		[Fact]
		public void AfterAClearTheReportAndEpilogueRunThenTheTitleOffersTheDifficulty()
		{
			// Progress as Home leaves it after clearing Easy: OpenNextDiff, the clear record, cSaveData.Reset.
			Game.Boot(null, ("NEWGAME", 0), ("StageDiff", 0), ("OpenDiffEasy", 1), ("OpenDiffNormal", 1), ("OpenDiffHard", 0),
				("ShowFirstPrologue", 1), ("ShowPrologue", 0), ("OpenBossCastle", 0), ("Record_000", 1));
			SceneManager.LoadScene("Ending");
			string screen = Host.Settle();

			Assert.StartsWith("scene Ending", screen);
			for (int i = 1; i <= 3; i++)
			{
				// The trailing newline makes the match cover the whole message, not a prefix of a
				// longer one.
				Assert.Contains("text " + Main + "Message = " + Game.Param.GetLocalizeText($"ResultReport_AllClear{i:00}") + "\n", screen);
				Assert.True(Playing("bgm_ending"));
				screen = Host.Execute("tap " + Main + "TapScreen");
			}
			// After the third tap the report screen is gone and the epilogue has taken its place.
			Assert.DoesNotContain(Main, screen);
			for (int i = 1; i <= 22; i++)
			{
				Assert.Contains("text " + Epilogue + "Message = " + Game.Param.GetLocalizeText($"EndingText{i:00}") + "\n", screen);
				// From EndingText13 on, the epilogue music replaces the ending music.
				Assert.Equal(i < 13, Playing("bgm_ending"));
				if (i >= 13) Assert.True(Playing("bgm_epilogue"));
				screen = Host.Execute("tap " + Epilogue + "TapScreen");
			}

			Assert.StartsWith("scene Title", screen);
			screen = Host.Execute("tap " + Title + "Title/TapScreen");
			// The buttons follow the saved OpenDiff flags: Easy and Normal are 1 and Hard is 0.
			Assert.Contains("button " + Title + "DiffSelect/Panel/Easy (on)", screen);
			Assert.Contains("button " + Title + "DiffSelect/Panel/Normal (on)", screen);
			Assert.Contains("button " + Title + "DiffSelect/Panel/Hard (off)", screen);
		}
	}
}
