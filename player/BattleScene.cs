using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TallaVio.MechanicsBuilder;
using King.Battle;
using King.UI;

namespace King.Player
{
	public static partial class Scenes
	{
		// The battle field: units start on the right and walk left, enemies start on the left and walk
		// right; all stand on y 0, the floor the meteors land on lies below them.
		private static void Battle()
		{
			// A battle field of fixed start points on one line at y 0, with the floor collider
			// below, buttons and managers wired here.
			Common(out Canvas canvas);
			Camera mainCam = Object.FindObjectOfType<Camera>();
			Camera effCam = new GameObject("EffectCamera").AddComponent<Camera>();
			Canvas over = new GameObject("UIOverCanvas").AddComponent<Canvas>();

			GameObject field = new GameObject("BattleField");
			Transform bg = Child(field.transform, "BG");
			Transform enemies = Child(field.transform, "Enemies");
			Transform units = Child(field.transform, "Units");
			Transform effects = Child(field.transform, "Effects");
			Transform shots = Child(field.transform, "Shots");
			// The floor sits under Effects, 100 below the units' line at y 0. Its collider is 2000
			// wide, x -1000 to 1000, so it spans every start point from -400 to 360.
			Transform floor = Child(effects, "Floor");
			floor.gameObject.tag = "Floor";
			floor.localPosition = new Vector3(0f, -100f, 0f);
			floor.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2000f, 20f);

			Set(new GameObject("ShotMan").AddComponent<mbUIBattle_ShotMan>(), "m_Parent", shots.gameObject);
			var effMan = new GameObject("EffectMan").AddComponent<mbUIBattle_EffectMan>();
			Set(effMan, "m_Parent", effects.gameObject);
			Set(effMan, "m_MainCam", mainCam);
			Set(effMan, "m_EffCam", effCam);
			Set(effMan, "m_Canvas", canvas);
			var unitMan = new GameObject("UnitMan").AddComponent<mbUIBattle_UnitMan>();
			// Units start 70 apart on the right, x 150 to 360.
			Set(unitMan, "m_UnitStartPointList", new[] { new Vector3(150f, 0f), new Vector3(220f, 0f), new Vector3(290f, 0f), new Vector3(360f, 0f) });
			Set(unitMan, "m_UnitParent", units);
			var enemyMan = new GameObject("EnemyMan").AddComponent<mbUIBattle_EnemyMan>();
			// Enemies start 60 apart on the left, x -200 to -380. The boss at -400 is the farthest
			// left.
			Set(enemyMan, "m_EnemyStartPointList", new[] { new Vector3(-200f, 0f), new Vector3(-260f, 0f), new Vector3(-320f, 0f), new Vector3(-380f, 0f) });
			Set(enemyMan, "m_WarriorStartPoint", new Vector3(-300f, 0f));
			Set(enemyMan, "m_MagicianStartPoint", new Vector3(-360f, 0f));
			Set(enemyMan, "m_BossStartPoint", new Vector3(-400f, 0f));
			Set(enemyMan, "m_EnemyParent", enemies);
			var hpMan = new GameObject("HpGaugeMan").AddComponent<mbUIBattle_HpGaugeMan>();
			// The gauge manager gets the same Units transform as the unit manager.
			Set(hpMan, "m_UnitParent", units);
			Set(hpMan, "m_HpGaugeParent", Child(canvas.transform, "HpGauges"));

			var controller = new GameObject("SceneController").AddComponent<mbSceneControllerBattle>();
			Text stageName = Child(canvas.transform, "StageName").gameObject.AddComponent<Text>();
			GameObject fastForward = Child(canvas.transform, "FastForwardButton").gameObject;
			GameObject normalSpeed = Child(canvas.transform, "NormalSpeedButton").gameObject;
			// Persistent calls run in list order. Each button hides itself and shows the other, so
			// only one of the pair is shown at a time.
			OnClick(fastForward, Call(controller.gameObject, "FastForward"), Call(controller.gameObject, "setFastForward", true),
				Call(fastForward, "SetActive", false), Call(normalSpeed, "SetActive", true));
			OnClick(normalSpeed, Call(controller.gameObject, "NormalSpeed"), Call(controller.gameObject, "setFastForward", false),
				Call(normalSpeed, "SetActive", false), Call(fastForward, "SetActive", true));
			// The scene starts at normal speed, so only the fast-forward button is shown.
			normalSpeed.SetActive(false);
			Set(controller, "m_StageName", stageName);
			Set(controller, "m_BgParent", bg);
			Set(controller, "m_ButtonFastForward", fastForward);
			Set(controller, "m_ButtonNormalSpeed", normalSpeed);
			Set(controller, "m_UIOver", over);

			GameObject bombButton = Child(canvas.transform, "BombButton").gameObject;
			var bomb = bombButton.AddComponent<mbBombButton>();
			// The three definitions come from Resources, and a missing asset loads as null.
			bomb.m_Params = new cActorParams();
			bomb.m_Params.ParamsDefinition = Resources.Load<cParamsDefinition>("MechanicsBuilder/BattleParams");
			bomb.m_Params.ConstantsDefinition = Resources.Load<cConstantsDefinition>("MechanicsBuilder/BattleConstants");
			bomb.m_Params.FormulasDefinition = Resources.Load<cFormulasDefinition>("MechanicsBuilder/BattleFormulas");
			OnClick(bombButton, Call(bombButton, "bomb"));

			static Transform Child(Transform parent, string name)
			{
				Transform t = new GameObject(name).transform;
				// With worldPositionStays false, the new object keeps its zero local position and
				// sits on its parent's origin.
				t.SetParent(parent, false);
				return t;
			}

			// A Button on the object whose onClick holds these persistent calls, as set in the editor.
			static void OnClick(GameObject go, params PersistentCall[] calls)
			{
				var onClick = new UnityEvent();
				Set(onClick, "m_Calls", new List<PersistentCall>(calls));
				Set(go.AddComponent<Button>(), "m_OnClick", onClick);
			}

			// A call with no argument, or with a bool one.
			static PersistentCall Call(GameObject target, string method, bool? argument = null)
			{
				var call = new PersistentCall { m_Target = target, m_MethodName = method };
				if (argument.HasValue)
				{
					call.m_Mode = PersistentListenerMode.Bool;
					call.m_Arguments.m_BoolArgument = argument.Value;
				}
				return call;
			}
		}
	}
}
