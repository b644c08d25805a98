using UnityEngine;
using King.Ending;

namespace King.Player
{
	public static partial class Scenes
	{
		private static void Ending()
		{
			Common(out Canvas canvas);
			// The ending needs only a controller wired to the shared canvas.
			Set(new GameObject("SceneController").AddComponent<mbSceneControllerEnding>(), "m_UICanvas", canvas);
		}
	}
}
