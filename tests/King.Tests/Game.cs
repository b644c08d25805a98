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
		// Saved progress past the prologue and every help page.
		public static readonly (string, int)[] Seen = { ("ShowFirstPrologue", 1), ("ShowPrologue", 1), ("ShowTuto_0", 1), ("ShowTuto_1", 1),
			("ShowTuto_2", 1), ("ShowTuto_3", 1), ("ShowTuto_4", 1), ("ShowTuto_5", 1) };

		public static string NewSaveDir()
		{
			return Path.Combine(Path.GetTempPath(), "king-tests", Guid.NewGuid().ToString("N"));
		}

		/// <summary>Starts the game; prefs are saved progress written before the start.</summary>
		public static string Boot(string saveDir = null, params (string key, int value)[] prefs)
		{
			Scenes.Setup(saveDir ?? NewSaveDir(), 1);
			// A static outlives the scenes but not the program: a new start has no battle.
			King.Home.mbSceneControllerHome.BattleData = null;
			foreach (var p in prefs) UnityEngine.PlayerPrefs.SetInt(p.key, p.value);
			return Host.Start();
		}

		/// <summary>Starts the game with that saved progress and taps the title: Home's first screen.</summary>
		public static string Home(string saveDir, params (string key, int value)[] prefs)
		{
			Boot(saveDir, prefs);
			return Tap("Canvas/UITitle(Clone)/Title/TapScreen");
		}

		public static string Tap(string path) { return Host.Execute("tap " + path); }

		public static string Text(string key) { return Param.GetLocalizeText(key); }

		public static mbParamManager Param { get { return mbGameManager.getInstance().ParamManager; } }
	}
}
