using TallaVio.AUSTIN.AssetBundle;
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
			// The load is queued and the bundle unloaded before any frame runs.
			ab.loadAssetAsync(null);
			ab.unload();
			Host.Execute("frames 5");

			Assert.False(ab.isLoadingAssets);
		}
	}
}
