/*
 * Plays background music, sound effects and jingles after booting, and advances the host by frames
 * to check playing state, volume and mixer group.
 */
using TallaVio.AUSM;
using UnityEngine.Hosting;
using Xunit;

namespace King.Tests
{
	public class SoundTests
	{
		[Fact]
		public void ABgmChangeCrossFadesToTheNewTrack()
		{
			Game.Boot();
			cBgm.Play(eBgmId.Battle, 0.5f);
			Host.Frames(60);
			var battle = cSoundSource.LoadBgm("bgm_battle").GetAudioSource("loop");
			Assert.True(battle.isPlaying);

			cBgm.Play(eBgmId.Ending, 0.5f);
			// Fifteen frames into the change, the old track still plays at lowered volume, so it
			// is fading rather than cut.
			Host.Frames(15);
			Assert.True(battle.isPlaying);
			Assert.True(battle.volume < 1f);

			// After 45 frames in all, the old track has stopped and the new one plays through the
			// Music group.
			Host.Frames(30);
			Assert.False(battle.isPlaying);
			Assert.True(cBgm.isPlaying);
			var ending = cSoundSource.LoadBgm("bgm_ending").GetAudioSource("loop");
			Assert.True(ending.isPlaying);
			Assert.Equal("Music", ending.outputAudioMixerGroup.name);
		}

		[Fact]
		public void AnSePlaysTheSourceItsIdNames()
		{
			Game.Boot();
			cSe.PlayOneShot(eSeId.PUB_ui_accept);

			var pub = cSoundSource.GetSe("se_pub");
			var accept = pub.Find("se_ui_accept");
			Assert.True(accept.isPlaying);
			Assert.Equal("se_ui_accept", accept.clip.name);
			Assert.Equal("SE", accept.outputAudioMixerGroup.name);
			Assert.False(pub.Find("se_ui_back").isPlaying);
		}

		[Fact]
		public void AnSeNamedByPrefabAndSoundPlaysAndSeAssetsUnload()
		{
			Game.Boot();
			cSe.Play("pub", "ui_back");
			Assert.True(cSoundSource.GetSe("se_pub").Find("se_ui_back").isPlaying);

			// Unloading SE assets removes the loaded se_pub source, so the lookup returns null.
			cSoundSource.UnloadSeAsset();
			Assert.Null(cSoundSource.GetSe("se_pub"));
		}

		[Fact]
		public void AJinglePlaysOnceAndEnds()
		{
			Game.Boot();
			cJingle.Play(eJingleId.Victory);
			Host.Frames(50);
			Assert.True(cJingle.isPlaying);

			// The jingle still plays after 50 frames but has ended by 70.
			Host.Frames(20);
			Assert.False(cJingle.isPlaying);
		}
	}
}
