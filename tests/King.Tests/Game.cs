using System;
using System.IO;
using King.Player;
using UnityEngine.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace King.Tests
{
	/// <summary>Starts the game as player/ does, each time with a new save folder.</summary>
	public static class Game
	{
		public static string NewSaveDir()
		{
			return Path.Combine(Path.GetTempPath(), "king-tests", Guid.NewGuid().ToString("N"));
		}

		public static string Boot(string saveDir = null)
		{
			Scenes.Setup(saveDir ?? NewSaveDir(), 1);
			return Host.Start();
		}

		public static mbParamManager Param { get { return mbGameManager.getInstance().ParamManager; } }
	}
}
