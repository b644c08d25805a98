/*
 * Checks that booting initialises the game manager and a new player with 10000 money, turn 1 and
 * three units.
 */
using Xunit;

namespace King.Tests
{
	public class StartTests
	{
		[Fact]
		public void BootLoadsTheTablesAndANewGame()
		{
			Game.Boot();

			Assert.True(mbGameManager.getInstance().isInit);
			var player = Game.Param.Player;
			Assert.Equal(10000, player.Money);
			Assert.Equal(1, player.Turn);
			Assert.Equal(3, player.GetUnitList().Count);
		}
	}
}
