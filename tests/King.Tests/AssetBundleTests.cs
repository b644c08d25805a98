using TallaVio.AUSTIN.AssetBundle;
using TallaVio.AUSTIN.Network;
using UnityEngine.Hosting;
using Xunit;

namespace King.Tests
{
	public class AssetBundleTests
	{
		[Fact]
		public void AssetLoadQueuedOnABundleReleasedWhileLoadingEnds()
		{
			Game.Boot();
			var ab = cAssetBundleManager.getInstance().loadDirectory("Param");
			ab.loadAssetAsync(null);
			ab.unload();
			Host.Execute("frames 5");

			Assert.False(ab.isLoadingAssets);
		}

		[Fact]
		public void CacheOrDownloadAsksForTheGivenVersion()
		{
			Game.Boot();
			var www = cWWWFactory.createForDLCCacheOrDownload("https://cdn.example/bundle", 3);

			Assert.EndsWith("bundle, version 3", www.error);
		}
	}
}
