using UnityEngine;
using King.Battle;

namespace King.Player
{
	public static partial class Scenes
	{
		private static void Battle()
		{
			Common(out Canvas canvas);
			new GameObject("SceneController").AddComponent<mbSceneControllerBattle>();
		}
	}
}
