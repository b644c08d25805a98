using System;
using System.IO;
using UnityEngine.Hosting;

namespace King.Player
{
	/// <summary>
	/// The start: sets the engine's folders, hands it the scene makers, loads scene 0 and runs the
	/// host loop on standard input and output. The saved progress lives in the folder named by
	/// KING_SAVE_DIR, else in save/ at the project's root.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			Scenes.Setup(Environment.GetEnvironmentVariable("KING_SAVE_DIR") ?? Path.Combine(Scenes.Root, "save"));
			Host.Run(Console.In, Console.Out);
		}
	}
}
