/*
 * Runs a home-selected sequence of battles one after another, then returns to the Home scene. Load
 * builds a list of battle point ids from the enemy entries in mbSceneControllerHome.BattleData, or
 * from a fixed debug pair when there is none. Exec walks that list and runs BattleExec for each
 * entry in turn. BattleExec loads asset bundles, hands them to the scene's unit, enemy, shot,
 * effect and HP-gauge managers, and plays until one side ends the fight. It then shows a result,
 * records the outcome and tears the managers down. Talks pause play through Time.timeScale, and
 * MeasurePlayTime only counts time while play is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TallaVio.AUSTIN.AssetBundle;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSM;
using UnityEngine.UI;

using King.Home;
using King.UI;
using King.Common;

namespace King.Battle
{
    /// <summary>
    /// バトルを行うMonoBehaviour
    /// </summary>
	public class mbSceneControllerBattle : mbSceneController 
    {
        private const int MAX_BATTLE_COUNT = 5;
        //=============================================================
        // Inspectorで設定するもの
        //=============================================================
        [SerializeField, TooltipAttribute("ステージ名")]
        public Text m_StageName;

        /// <summary>
        /// Parent under which each battle's enemy base or boss castle object is placed.
        /// </summary>
        public Transform m_BgParent;
		/// <summary>
		/// Only one of this and m_ButtonNormalSpeed is active at a time; initFF shows the button
		/// for the speed that is not currently in use.
		/// </summary>
		public GameObject m_ButtonFastForward;
		public GameObject m_ButtonNormalSpeed;

        //==============================================================
        // 内部処理用の値
        //==============================================================
        private uint[] m_BattlePointIdList;
        /// <summary>
        /// Game time of the current battle. It is reset when each battle starts and added to by
        /// MeasurePlayTime.
        /// </summary>
        private float m_TimeSecond;
        /// <summary>
        /// Parent canvas for the result and talk UI objects.
        /// </summary>
        public Canvas m_UIOver ;


        //==============================================================
        // 内部変数
        //==============================================================
        void Update()
        {
        }


        /// <summary>
        /// シーンの初期化処理（Executeの前に実行される）
        /// </summary>
        public override IEnumerator Load()
        {
            if (mbSceneControllerHome.BattleData != null)
            {
                // One slot per enemy entry; a null entry leaves its slot at 0.
                this.m_BattlePointIdList = new uint[mbSceneControllerHome.BattleData.m_EntryEnemy.Length];
                for (int i = 0; i < this.m_BattlePointIdList.Length; i++)
                {
                    if (mbSceneControllerHome.BattleData.m_EntryEnemy[i] == null)
                    {
                        continue;
                    }


                    // Only the first enemy entry's battle point id stands for the whole battle.
                    this.m_BattlePointIdList[i] = mbSceneControllerHome.BattleData.m_EntryEnemy[i].m_EnemyEntry[0].m_BattlePointID;
                }
            }
            else//デバッグのため
            {
                // With no home data, two battles run: 1011 % 1000 is 11, so the second one gets
                // the boss castle and boss BGM, while 1001 gives 1 and a normal base point.
                this.m_BattlePointIdList = new uint[]{ 1001, 1011 };
            }



			cDebug.Flag_OnGUI_Display = true;
            yield break;
        }

        /// <summary>
        /// シーンの実行処理（Loadの後に実行される）
        /// </summary>
        public override IEnumerator Exec()
        {
            int battleCount = 0;
            cAssetBundleManager abm = GameManager.Austin.assetBundleManager;
            // Stops at the end of the list or at the first 0 id. For example, enemy entries {a,
            // null, b} give ids {x, 0, y}, so only the first battle runs.
            while (battleCount < this.m_BattlePointIdList.Length && this.m_BattlePointIdList[battleCount] != 0)
            {
                // The localization key is built from the id, so id 1001 looks up
                // "BattlePointName_1001".
                m_StageName.text = string.Format("{0}の", GetLocalizeText(string.Format("BattlePointName_{0}", m_BattlePointIdList[battleCount])));

                // Waiting on the nested coroutine keeps battles strictly one after another, so
                // battleCount indexes the same slot in the party, enemy and win arrays.
                yield return StartCoroutine(BattleExec(abm, battleCount));

                battleCount++;
            }

            SetNextScene("Home");
        }


        IEnumerator BattleExec(cAssetBundleManager abm, int battleCount)
        {
            //============================================================
            // プレハブロード
            //============================================================

			cDebug.LogScreen("プレハブロード");
			// Each bundle is yielded before the next is requested, so every bundle has finished
			// loading before any manager receives it.
			cAssetBundle abParent = abm.loadDirectory("Chara/", new string[] { "Unit0001", "Unit0002", "Unit0003","Enemy0001", "Enemy0002","Enemy0003","Enemy0004"});
            yield return abParent;

            cAssetBundle abU1 = abm.loadDirectory("Chara/Model/Sword/prefab/", new string[] { "Sword_m.prefab", "Sword_w.prefab" });
            yield return abU1;

            cAssetBundle abU2 = abm.loadDirectory("Chara/Model/Magic/prefab/", new string[] { "Magic_m.prefab", "Magic_w.prefab" });
            yield return abU2;

            cAssetBundle abU3 = abm.loadDirectory("Chara/Model/Priest/prefab/", new string[] { "priest_m.prefab", "priest_w.prefab" });
            yield return abU3;

            cAssetBundle abEff = abm.loadDirectory("Effect/Prefab/", mbUIBattle_EffectMan.PrefabNames);
            yield return abEff;

            cAssetBundle abShot = abm.loadDirectory("Shot/", new string[] { "PhysicalShot.prefab", "Magic1Shot.prefab", "Magic1Shot_s.prefab", "Magic1Shot_m.prefab", "Magic1Shot_l.prefab", "Magic2Shot.prefab", "HealShot.prefab" });
            yield return abShot;

            cAssetBundle abUI = abm.loadDirectory("PrefabAssets/Battle/", new string[] { "UIBattle_BossCastle.prefab", "UIBattle_EnemyBasePoint.prefab", "UIBattle_ResultLose.prefab", "UIBattle_ResultWin.prefab", "UIBattle_UnitHpBar.prefab" });
            yield return abUI;
			
            mbUIBattle_ShotMan shotMan = FindObjectOfType(typeof(mbUIBattle_ShotMan)) as mbUIBattle_ShotMan;
            shotMan._Start(abShot);

            mbUIBattle_EffectMan effMan = FindObjectOfType(typeof(mbUIBattle_EffectMan)) as mbUIBattle_EffectMan;
            effMan._Start(abEff);



            // With no home data, InitSet receives null for both the party here and the enemies
            // below.
            mbUIBattle_UnitMan unitMan = FindObjectOfType(typeof(mbUIBattle_UnitMan)) as mbUIBattle_UnitMan;
            unitMan.InitSet( mbSceneControllerHome.BattleData == null ? null : mbSceneControllerHome.BattleData.m_EntryParty[battleCount]);
			// The weapon mesh list is requested only after InitSet has been given this battle's
			// party.
			cAssetBundle abWeapon = abm.loadDirectory("Weapon/sprite_mesh/",unitMan.getWeaponMeshList ());
			cDebug.LogScreen("abWeaponロード");
			yield return abWeapon;
			cDebug.LogScreen("abWeaponロード完");
            unitMan._Start(abParent, abU1, abU2, abU3, abWeapon);

            mbUIBattle_EnemyMan enemyMan = FindObjectOfType(typeof(mbUIBattle_EnemyMan)) as mbUIBattle_EnemyMan;
            enemyMan.InitSet( mbSceneControllerHome.BattleData == null ? null : mbSceneControllerHome.BattleData.m_EntryEnemy[battleCount]);
			// As with weapons, the enemy prefab list is requested after InitSet.
			cAssetBundle abEnemy = abm.loadDirectory("Chara/Model/Enemy/prefab/",enemyMan.getPrefabList ());
			cDebug.LogScreen("abEnemyロード");
			yield return abEnemy;
			cDebug.LogScreen("abEnemyロード完");
            enemyMan._Start(abParent,abEnemy);
			cDebug.LogScreen("敵初期化");


            mbUIBattle_HpGaugeMan unitHpMan = FindObjectOfType(typeof(mbUIBattle_HpGaugeMan)) as mbUIBattle_HpGaugeMan;
            unitHpMan._Start(abUI);

            // An id whose last three digits are 011 gets the boss castle and every other id gets a
            // normal base point. The same test at the BGM call chooses the boss track.
            GameObject enemyPoint = Instantiate(abUI.getObjectFromName( m_BattlePointIdList[battleCount] % 1000 == 11 ? "UIBattle_BossCastle.prefab" : "UIBattle_EnemyBasePoint.prefab")) as GameObject;
            enemyPoint.transform.SetParent(m_BgParent);
            enemyPoint.transform.localPosition = Vector3.zero;
            enemyPoint.transform.localScale = Vector3.one;
            enemyPoint.transform.localRotation = Quaternion.identity;

            m_TimeSecond = 0f;

            // ジングル
            while (cJingle.isPlaying)
            {
                // Waits for any jingle still playing, such as the previous battle's result jingle,
                // before this battle starts.
                yield return null;
            }

            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            // Applies the saved fast-forward preference to Time.timeScale and the two speed
            // buttons.
            initFF(pm.Player.IsFastForward);

            // フェードイン
            yield return FadeOut();

            // バトル開始
            unitMan.StartBattle();
            enemyMan.StartBattle();
			cBgm.Play(m_BattlePointIdList[battleCount] % 1000 == 11 ? eBgmId.Boss : eBgmId.Battle, 0.5f);
            cBattleTalkMan.resetTalked("BattleTalk_02_");
            cBattleTalkMan.resetTalked("BattleTalk_04_");
            cBattleTalkMan.resetTalked("BattleTalk_06_");
            cBattleTalkMan.resetTalked("BattleTalk_07_");
            cBattleTalkMan.resetTalked("BattleTalk_08_");
            cBattleTalkMan.resetTalked("BattleTalk_09_");
            cBattleTalkMan.resetTalked("BattleTalk_10_");
            cBattleTalkMan.resetTalked("BattleTalk_12_");
            cBattleTalkMan.resetTalked("BattleTalk_13_");
            cBattleTalkMan.resetTalked("BattleTalk_14_");
            cBattleTalkMan.resetTalked("BattleTalk_15_");
            cBattleTalkMan.resetTalked("BattleTalk_16_");
            cBattleTalkMan.resetTalked("BattleTalk_17_");
            cBattleTalkMan.resetTalked("BattleTalk_18_");
            // Each frame, the loop checks for a pending talk and runs it to completion before
            // counting play time. The loop ends as soon as the units are defeated or the enemies
            // report a win.
            while (!unitMan.IsGameOver() && !enemyMan.IsWin())
            {
                //会話処理
                string talk = enemyMan.getTalk();
                // A talk stops play until it is dismissed, so the battle does not advance while it
                // runs.
                if (!string.IsNullOrEmpty(talk)) 
                {
                    yield return StartCoroutine(playTalk(talk));
                }

                //経過時間計測
                MeasurePlayTime();

				// Once the value reported by getUsedMemorySize exceeds 65536, the expression
				// calculator's recycle store is cleared, and this is checked every frame.
				if ( cDebug.getUsedMemorySize() > 65536 )
				{
					TallaVio.MechanicsBuilder.cMathExpressionCalculator.ClearRecycle();
				}
                yield return null;
            }
            // Resets to 1x so the result jingle and fade run at normal speed whatever the player
            // chose.
            NormalSpeed();
            unitMan.Result();
            enemyMan.Result();

            // 結果UI
            GameObject resultObj;
            // The win check comes first, so if both end conditions hold in the same frame, the
            // battle counts as won.
            if (enemyMan.IsWin())
            {
                resultObj = Instantiate(abUI.getObjectFromName("UIBattle_ResultWin.prefab")) as GameObject;
                cJingle.Play(eJingleId.Victory);

                // The outcome is stored only when real home data exists; debug runs record
                // nothing.
                if (mbSceneControllerHome.BattleData != null)
                {
                    mbSceneControllerHome.BattleData.m_isWin[battleCount] = true;
                }
            }
            else
            {
                resultObj = Instantiate(abUI.getObjectFromName("UIBattle_ResultLose.prefab")) as GameObject;
                cJingle.Play(eJingleId.Lose);

                if (mbSceneControllerHome.BattleData != null)
                {
                    mbSceneControllerHome.BattleData.m_isWin[battleCount] = false;
                }
            }
            resultObj.transform.SetParent(m_UIOver.transform);
            resultObj.transform.localPosition = Vector3.zero;
            resultObj.transform.localScale = Vector3.one;
            resultObj.transform.localRotation = Quaternion.identity;

            cBgm.Stop();
            yield return null;

            // ジングル
            while (cJingle.isPlaying)
            {
                yield return null;
            }
            // The jingle has already finished by this point, so Stop is called only after waiting
            // on isPlaying.
            cJingle.Stop();

            // フェードアウト
            yield return FadeIn();
            Destroy(resultObj);


            //敵リセット
            foreach (cEnemyInfomation info in enemyMan.m_EnemyInfo)
            {
                // Clears every enemy's entry flag so that the next battle's InitSet starts from no
                // entered enemies.
                info.isEntry = false;
            }

            // 終了処理
            shotMan.End();
            // The unit manager is the only one given the battle index at teardown.
            unitMan.End(battleCount);
            enemyMan.End();
            unitHpMan.End();
            effMan.End();

            // ベースを削除
            Destroy(enemyPoint);
        }


        /// <summary>
        /// プレイ時間を計測
        /// </summary>
        public void MeasurePlayTime()
        {
            // Time.deltaTime is scaled by Time.timeScale, so talk pauses add nothing, and at 2x
            // each real second adds about two seconds.
            if (Time.timeScale > 0.0f)
            {
                // 経過時間を加算
                m_TimeSecond += Time.deltaTime;
            }
			// The seconds are floored before display, so 12.9 is shown as 12.
			cDebug.LogScreen(string.Format("プレイ時間 {0:F0}秒", Mathf.Floor(m_TimeSecond)));
        }

        private IEnumerator playTalk(string talk)
        {
            //現在のタイムスケールを記憶しバトル停止
            float pre_timescale = Time.timeScale;
            // Coroutines stepped with yield return null keep running at timeScale 0, which lets
            // the talk proceed while the battle stands still.
            Time.timeScale = 0.0f;

            cAssetBundleManager abm = GameManager.Austin.assetBundleManager;


			cAssetBundle abUI = abm.loadDirectory("PrefabAssets/Battle/", new string[] { "UIBattle_Talk.prefab" });
			cDebug.LogScreen("abUIロード");
			yield return abUI;
			cDebug.LogScreen("abUIロード完");


            GameObject obj = Instantiate(abUI.getObjectFromName("UIBattle_Talk.prefab")) as GameObject;
            obj.transform.SetParent(m_UIOver.transform);
            obj.transform.localScale = Vector3.one;

            // The talk prefab is driven through an mbUIHomeResult component, and its character
            // carries the entry and exit direction.
            mbUIHomeResult ui = obj.GetComponent(typeof(mbUIHomeResult)) as mbUIHomeResult;

			mbUICommonDirection direction = ui.m_Chara.GetComponent( typeof(mbUICommonDirection)) as mbUICommonDirection;
			direction.startDirection( true,false,true );


            ui.SetTextList(cBattleTalkMan.getTalk(talk));
            // The talk lines from cBattleTalkMan are displayed, and the coroutine waits for
            // ui.Exec before the exit direction starts.
            yield return ui.Exec(3f);


			direction.startDirection( false,false,true );
            //演出終了まで待つ
            while ( direction.isRunDirection () )
            {
                yield return null;
            }
            //遷移
            Destroy(obj);


            //タイムスケールを戻す
            Time.timeScale = pre_timescale;
            // The talk is marked as spoken only after it has closed. The BattleTalk_ prefixes are
            // reset at the start of every battle.
            cBattleTalkMan.setTalked(talk);
        }

        /// <summary>
        /// 倍速バトル。
        /// </summary>
        public void FastForward()
        {
            // This affects everything scaled by Time.timeScale, including play time counted in
            // MeasurePlayTime.
            Time.timeScale = 2.0f;
        }

		public void NormalSpeed()
		{
			Time.timeScale = 1.0f;
		}

		private void initFF( bool is_ff )
		{
			// Both branches also set the buttons, so the visible button always matches the speed
			// in use.
			if( is_ff ) {
				FastForward ();
			} else {
				NormalSpeed ();
			}
			m_ButtonFastForward.SetActive (!is_ff);
			m_ButtonNormalSpeed.SetActive (is_ff);
		}

		public void setFastForward(bool is_ff )
		{
			// Only the stored preference changes here. Time.timeScale and the buttons stay as they
			// are, and initFF reads the stored value at the start of each battle.
			mbParamManager pm = mbGameManager.getInstance().ParamManager;
			pm.Player.IsFastForward = is_ff;
		}
	}
}
