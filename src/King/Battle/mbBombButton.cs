/*
 * Drives the player's bomb button, which stays interactable only while the player's BombTicket is
 * set. bomb() spends the ticket, plays a beam effect with two sound effects, waits until the
 * effect object is gone, then runs the PlayerBomb action from m_Params against every mbEnemyInput
 * in the scene.
 */
using UnityEngine;
using System.Collections;
using TallaVio.MechanicsBuilder;
using King.UI;

namespace King.Battle
{
	public class mbBombButton : MonoBehaviour 
	{
		public cActorParams	m_Params = null;			// 神からの爆弾ボタン用のパラメータ

		private void Start()
		{
			setEnableButton();

			UnityEngine.UI.Button	btn	= gameObject.GetComponent<UnityEngine.UI.Button>();
			// A missing Button, or one that starts disabled, hides the whole object.
			if( btn == null || !btn.interactable ){
				this.gameObject.SetActive( false );
			}
		}

		private void Update()
		{
		}

		public void bomb()
		{
			// The coroutine only starts here; the ticket is cleared and the button disabled at
			// once, before damage lands, so the button cannot be pressed again meanwhile.
			StartCoroutine(PlayerBomb());

			mbParamManager param = mbGameManager.getInstance().ParamManager;
			param.Player.BombTicket = false;
			setEnableButton();
		}

		public void setEnableButton()
		{
			mbParamManager param = mbGameManager.getInstance().ParamManager;
			if( param == null ){ return; }

			bool enable = param.Player.BombTicket;

			UnityEngine.UI.Button	btn	= gameObject.GetComponent<UnityEngine.UI.Button>();
			if( btn != null ){
				btn.interactable	= enable;
			}
		}

		public void executePlayerBomb()
		{
			Object[]			enemies	= GameObject.FindObjectsOfType (typeof(mbEnemyInput));
			cActorParams[]		targets = new cActorParams[enemies.Length];

			for( int i = 0; i < enemies.Length; i ++ ){
				GameObject		obj		= (enemies[i] as mbEnemyInput).gameObject;
				cMbActor		cActor	= obj.GetComponent<cMbActor> ();
				if( cActor == null ){
					continue;
				}
				targets[i] = cActor.Params;
			}

			mbParamManager param = mbGameManager.getInstance().ParamManager;
			// m_Params must be assigned before the bomb fires; Difficulty is refreshed just before
			// the action runs.
			m_Params.setBaseParam( "Difficulty", param.Player.StageDiff );

			m_Params.executeAction( "PlayerBomb", targets );
		}

		IEnumerator PlayerBomb()
		{
			mbUIBattle_EffectMan effMan = FindObjectOfType (typeof(mbUIBattle_EffectMan)) as mbUIBattle_EffectMan;
			GameObject kamiEff = effMan.CreateEff( eEffKind.GodBeam, true );

			TallaVio.AUSM.cSe.PlayOneShot( TallaVio.AUSM.eSeId.PUB_btl_panishment );		//天罰SE
			TallaVio.AUSM.cSe.PlayOneShot( TallaVio.AUSM.eSeId.PUB_btl_panishment_hit );	//天罰ヒットSE

			//ビームエフェクトが終了して実際にダメージを与える
			while(kamiEff != null){
				// A destroyed Unity object compares equal to null, so this waits frame by frame
				// until the effect has removed itself.
				yield return null;
			}

			//爆弾が爆発する
			executePlayerBomb();

			Animator animator = gameObject.GetComponent<Animator>();
			if( animator != null ){
				// Plays after damage has been applied.
				animator.Play( "disable" );
			}
		}
	}
}
