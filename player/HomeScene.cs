using UnityEngine;
using King.Home;

namespace King.Player
{
	public static partial class Scenes
	{
		private static void Home()
		{
			Common(out Canvas canvas);
			// The background gets a canvas of its own, apart from the UI canvas.
			Canvas bg = new GameObject("BGCanvas").AddComponent<Canvas>();
			var controller = new GameObject("SceneController").AddComponent<mbSceneControllerHome>();
			Set(controller, "m_UICanvas", canvas);
			Set(controller, "m_UIBGCanvas", bg);
		}
	}
}
