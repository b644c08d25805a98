/*
 * Drives one enemy unit in battle through a per-frame state machine over eMoveState: it walks the
 * unit rightward, waits, starts attack coroutines, reacts to hits and knockback, and plays its
 * death sequence. Update does nothing until SetEnemyInfo has supplied the enemy info. Start then
 * finds the effect, shot and enemy managers in the scene and sizes the two trigger colliders from
 * the stats. Stats and target lists live in a lazily created cMyActorParams. Attack coroutines set
 * their own state and watch it each frame, so a knockback or death written by Update cancels them.
 * Bosses also get an aura effect that follows a child bone, and an HP-threshold table that
 * triggers bomb actions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Anima2D;
using TallaVio.AUSM;

namespace King.Battle
{
	/// <summary>
	/// PC敵入力
	/// </summary>
	public class mbEnemyInput : MonoBehaviour
	{
		//定数
		private const float DEAD_INTERVAL = 0.1f;
		/// <summary>
		/// DEAD_BOSS_INTERVAL is the number of seconds over which a boss's sprites fade in
		/// DeadMotion. DEAD_INTERVAL is the fade time for other enemies, and it is also reused as
		/// the x shift of the boss lose effect.
		/// </summary>
		private const float DEAD_BOSS_INTERVAL = 2.4f;

		//変数
		[SerializeField]
		[Tooltip("攻撃範囲用コライダー")]
		public BoxCollider2D m_RangeCollider;
		/// <summary>
		/// The box is sized in SetIntervalCollider from Interval, the same way the range box is
		/// sized from Range.
		/// </summary>
		[SerializeField]
		[Tooltip("射程用コライダー")]
		public BoxCollider2D m_IntervalCollider;

		/// <summary>
		/// While this is true, Update stops right after its death and result checks, so a live
		/// enemy neither moves nor attacks. Code outside this class clears it.
		/// </summary>
		public bool m_IsStartWait = true;
		/// <summary>
		/// m_Info is null until SetEnemyInfo runs, and Update returns immediately while it is null.
		/// </summary>
		private cEnemyInfomation	m_Info = null;
		private cMyActorParams		m_Params = null;
		/// <summary>
		/// This is the HP seen on the previous frame. Update compares it with the current HP to
		/// detect damage.
		/// </summary>
		private int					m_FrontHp;
		/// <summary>
		/// This is the index of the next warrior combo attack. It cycles from 0 to AttackLV-1.
		/// </summary>
		private int					m_AttackLoop;
		/// <summary>
		/// This points at the next unused entry of the boss bomb table. Only BossBomb advances it,
		/// so each entry fires at most once and in table order.
		/// </summary>
		private int					m_IndexThinkBossBomb;
		/// <summary>
		/// The table stays null when no param manager exists, which disables bombs entirely.
		/// </summary>
		private King.Common.cThinkBossBomb [] m_TableThinkBossBomb;

		private eMoveState			m_MoveState = eMoveState.Wait;
		private King.UI.mbUIBattle_EffectMan m_EffMan;
		private King.UI.mbUIBattle_ShotMan	m_ShotMan;
		/// <summary>
		/// This is the lane slot released through ClearSorting when the enemy dies.
		/// </summary>
		private int					m_SortingNum = 0;
		private King.UI.mbUIBattle_EnemyMan	m_EmemyMan;
		/// <summary>
		/// This x position is read once from the enemy manager's FrontLine in Start. An enemy left
		/// of it keeps walking whatever its targets are.
		/// </summary>
		private float				m_LeftWall;
		private bool				m_IsResult = false;
		/// <summary>
		/// The aura is created only for bosses, in SetEnemyInfo, and destroyed at the start of the
		/// boss death sequence.
		/// </summary>
		private GameObject			m_BossAura;
		/// <summary>
		/// This guard stops DeadMotion from running twice for the same enemy.
		/// </summary>
		private bool				m_isDeadMotion;

		// プロパティ
		private cMyActorParams Params {
			// The params object is created on first use, so the stat properties work even before
			// SetEnemyInfo. Code that reads m_Params directly does so only after Params has
			// already been touched in the same method.
			get {
				if( m_Params == null ) {
					m_Params = new cMyActorParams( this.gameObject );
				}
				return( m_Params );
			}
		}
        public cEnemyInfomation Info {
			get { return( m_Info ); }
		}
		/// <summary>
		/// The scale is looked up by enemy ID on every access and falls back to 1 when the manager
		/// or the data entry is missing. m_Info must already be set.
		/// </summary>
		private float Scale {
			get {
				float ans = 1.0f;
				var mgr = mbGameManager.getInstance().ParamManager;
				if (mgr != null) {
					var data = mgr.GetEnemyData (m_Info.m_ID);
					if (data != null) {
						ans = data._scale;
					}
				}
				return ans;
			}
		}
		/// <summary>
		/// The level defaults to 1 when there is no data. It is the modulus for the warrior combo
		/// and selects the meteor size for magicians.
		/// </summary>
		private int AttackLV {
			get {
				int ans = 1;
				var mgr = mbGameManager.getInstance().ParamManager;
				if (mgr != null) {
					var data = mgr.GetEnemyData (m_Info.m_ID);
					if (data != null) {
						ans = data._atkLevel;
					}
				}
				return ans;
			}
		}
		/// <summary>
		/// Writing through this property also replays the matching animation via SetMotion, whereas
		/// internal code that assigns m_MoveState directly does not.
		/// </summary>
		public eMoveState moveState {
			get { return( m_MoveState ); }
			set { m_MoveState = value; SetMotion(); }
		}
		public int MaxHP {
			get { return( Params.MaxHP ); }
        }
		public int Atk {
			get { return( Params.Atk ); }
		}
		public int Int {
			get { return( Params.Int ); }
		}
		public int Spd {
			get { return( Params.Spd ); }
		}
		public int Agl {
			get { return( Params.Agl ); }
		}
		public int Range {
			get { return( Params.Range ); }
		}
		public int Interval {
			get { return( Params.Interval ); }
		}
		public int DownRate {
			get { return( Params.DownRate ); }
		}
		public int HP {
			get { return( Params.HP ); }
		}
		public int AccDmg {
			get { return( Params.AccDmg ); }
		}
		/// <summary>
		/// This is write-only; the stored slot is only read back on death.
		/// </summary>
		public int SortingNum {
			set { m_SortingNum = value; }
		}


		// Use this for initialization
		void Start()
		{
			// All managers are found by scene search rather than wiring, so each must exist in the
			// scene when Start runs.
			m_isDeadMotion = false;
			m_EffMan = FindObjectOfType( typeof( King.UI.mbUIBattle_EffectMan ) ) as King.UI.mbUIBattle_EffectMan;
			m_ShotMan = FindObjectOfType( typeof( King.UI.mbUIBattle_ShotMan ) ) as King.UI.mbUIBattle_ShotMan;
			m_EmemyMan = FindObjectOfType( typeof( King.UI.mbUIBattle_EnemyMan ) ) as King.UI.mbUIBattle_EnemyMan;
			m_IsResult = false;
			// A None state left by the spawner is normalised to Wait before the first Update.
			if( m_MoveState == eMoveState.None ) {
				m_MoveState = eMoveState.Wait;
			}
			SetRangeCollider();		//攻撃範囲器を生成
			SetIntervalCollider();	//射撃範囲器を生成
			// Start needs an enemy manager in the scene, because FrontLine is read from it here.
			m_LeftWall = m_EmemyMan.FrontLine;
			m_AttackLoop = 0;
            var paramManager = mbGameManager.getInstance().ParamManager;
            if( paramManager != null ) {
                // This uses Info.m_ID, so SetEnemyInfo is expected to have run before Start.
                m_TableThinkBossBomb = paramManager.GetThinkBossBombTable( Info.m_ID );
            }
		}
		/// <summary>
		/// Setting m_IsResult makes Update skip everything after the death check, which freezes the
		/// enemy in Idle.
		/// </summary>
		public void ResultMotion()
		{
			PlayMotion( "Idle" );
			m_MoveState = eMoveState.Wait;
			m_IsResult = true;
        }
		
		// Update is called once per frame
		void Update()
		{
			//管理クラス側で情報が入っていなければ何もしない
			if( m_Info == null )	return;	

			//HP0なら死んでいる
			if( this.HP <= 0 ) {
				// The Dead animation and DeadMotion start only on the first frame HP reaches 0.
				// After that the state is Dead and later frames return here. The death check comes
				// before the result and start-wait checks, so death still plays during those.
				if( m_MoveState != eMoveState.Dead ) {
					PlayMotion( "Dead" );
					StartCoroutine( DeadMotion() );
				}
				m_MoveState = eMoveState.Dead;
				return;
			}

			//リザルトならなにもしない
			if( m_IsResult == true )	return;

			//UIが出ていたら止める
			if( m_IsStartWait == true )	return;

			//サウンド制御
			if( m_FrontHp != this.HP ) {
				// Only a drop in HP triggers the hit effect. For example, 100 to 80 plays the hit,
				// while 80 to 90 just resyncs m_FrontHp.
				if (m_FrontHp > this.HP ) {
					var eff = m_EffMan.CreateEff( King.UI.eEffKind.Hit, true );
					Vector3 pos = Params.Actor.gameObject.transform.position;
					eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
					eff.transform.localPosition = new Vector3( eff.transform.localPosition.x, eff.transform.localPosition.y, 0.0f );
					//ダメージサウンド
					cSe.PlayOneShot( eSeId.PUB_btl_hit );
					// The flinch plays only while idle or walking, so attack and knockback
					// animations are not interrupted.
					if (m_MoveState == eMoveState.Wait || m_MoveState == eMoveState.Walk) {
						StartCoroutine (DamageMotion2 ());
					}
				}
				m_FrontHp = this.HP;
			}
			if (m_Info.m_Job == Common.eEnemyType.Boss) {
				// Each frame the aura is moved to a nested child bone of the actor, lowered by
				// 0.6, and rescaled by Scale, so it tracks the boss's animated body.
				Vector3 pos = Params.Actor.gameObject.transform.GetChild (0).GetChild (0).GetChild (1).position;
				m_BossAura.transform.position = m_EffMan.CalculationEffPos (new Vector2 (pos.x, pos.y));
				m_BossAura.transform.localPosition = new Vector3 (m_BossAura.transform.localPosition.x, m_BossAura.transform.localPosition.y - 0.6f, 0.0f);
				m_BossAura.transform.localScale = Vector3.one * Scale;
			}


			// ダウン値が0より大きかったら
			if( Params.DownRate != 0 ) {
				// ノックバックさせます
				if (Params.checkKnockBack ()) {
					// The negative distance pushes the enemy left. Setting KnockBack makes any
					// running attack coroutine exit at its next state check.
					Params.KnockBack ();
					this.Move(-((float)m_Params.DownRate));
					StartCoroutine (DamageMotion ());
					// 状態をノックバック中に変えます
					m_MoveState = eMoveState.KnockBack;
				}
			}

			// 状態で動きを変えます
			switch( m_MoveState ) {
			// Only Walk, KnockBack and Wait have per-frame logic.
			case eMoveState.Walk:			MoveEnemy();		break;
			case eMoveState.KnockBack:		KnockBackEnemy();	break;
			case eMoveState.Wait:			WaitEnemy();		break;
			// Bomb and attack states are driven entirely by their coroutines, which put the state
			// back to Wait when they finish.
			case eMoveState.Bomb:										break;
			case eMoveState.PhysicalAtk:							break;
			case eMoveState.MagicalAtk1:							break;
			case eMoveState.MagicalAtk2:							break;
			// Any state not listed above, such as None, is reset to Wait.
			default:  m_MoveState = eMoveState.Wait; break;
			}
			// The wait timer in Params advances every live frame, including during attacks and
			// knockback.
			Params.updateWaitTime();
		}

		/// <summary>
		/// ステータスを設定する（スポナクラスで利用している）
		/// </summary>
		/// <param name="info">Info.</param>
		public void SetEnemyInfo( cEnemyInfomation info, eMoveState state = eMoveState.Wait )
		{
			m_Info = info;	//新しく参照
							//作ったHPを初期化する
			m_MoveState = state;
			// Stats are initialised from the info before anything reads HP, Range or the other
			// stat properties.
			this.Params.initialize( m_Info );
			// This seeds the HP baseline that Update compares against, so the spawn itself is not
			// taken as a hit.
			m_FrontHp = m_Info.m_HP;
			// The animation matching the spawn state is played immediately, because state is
			// assigned directly here and not through the property.
			SetMotion();

			if (m_Info.m_Job == Common.eEnemyType.Boss) {
				// The effect manager is looked up here instead of using m_EffMan, because Start
				// may not have run yet when the spawner calls this.
				var effMan = FindObjectOfType( typeof( King.UI.mbUIBattle_EffectMan ) ) as King.UI.mbUIBattle_EffectMan;
				m_BossAura = effMan.CreateEff( King.UI.eEffKind.BossAura, true );
				Vector3 pos = Params.Actor.gameObject.transform.position;
				m_BossAura.transform.position = effMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
				m_BossAura.transform.localPosition = new Vector3( m_BossAura.transform.localPosition.x, m_BossAura.transform.localPosition.y, 0.0f );
				( FindObjectOfType( typeof( King.UI.mbUIBattle_HpGaugeMan ) ) as King.UI.mbUIBattle_HpGaugeMan ).EntryBoss( this );
			}
		}

		//それぞれのパラメータを使いたい時にいつでも使えます
		public void addTarget( GameObject obj )
		{
			// Target registration goes straight to Params; this component keeps no target list of
			// its own.
			Params.addTarget( obj );
		}
		public void removeTarget( GameObject obj )
		{
			Params.removeTarget( obj );
		}

		public void addIntervalTarget( GameObject obj )
		{
			Params.addIntervalTarget( obj );
        }
		public void removeIntervalTarget( GameObject obj )
		{
			Params.removeIntervalTarget( obj );
        }

		/// <summary>
		//ユニットは1F毎に移動する
		// 1F = 60分の1(0.01666...)秒
		// 1分 = 60秒
		/// </summary>
		private void MoveEnemy()
		{
			//移動スピードを計算し、移動を行う
			float movespd = Spd / 100.0f;
			// Spd is treated as a percentage and then divided by 100 again against the screen
			// width. For example, with Spd 50 and a width of 1000, scr_ratio is 1000 × 0.5 / 100 =
			// 5.
			float scr_ratio = (King.UI.mbUIBattle_UnitMan.WIDTH * movespd) / 100f;
			// Dividing by 60 gives one frame's share at 60 fps, and multiplying by timeScale lets
			// slow motion and pause scale the step. In the example above the step is about 0.083
			// per frame.
			this.Move( scr_ratio / 60f * Time.timeScale);

			//ボスの爆弾の条件を満たしたら移動をやめる
			String act;
			// The bomb check runs after the step, so a boss that drops below an HP threshold while
			// walking stops and bombs.
			if ((act = getActionBossBomb()) != null) {
				m_MoveState = eMoveState.Bomb;
				StartCoroutine( BossBomb( act ));
				return;
			}
			// Left of the front line the enemy keeps walking without consulting checkMove.
			if (this.transform.localPosition.x < m_LeftWall)	return;
			if (this.Params.checkMove() == false) {
				// 待機に変えます
				m_MoveState = eMoveState.Wait;
				PlayMotion ("Idle");
			}

		}
		/// <summary>
		/// Move shifts the unit along x, clamping at RIGHT_WALL. Reaching the wall forces Wait and
		/// Idle whatever state the caller held.
		/// </summary>
		private void Move(float x)
		{
			Vector3 pos = this.transform.localPosition;
			pos.x = Mathf.Min( mbUnitInput.RIGHT_WALL, pos.x + x);
			// An exact float compare works because Min returns RIGHT_WALL itself when clamping.
			if (pos.x == mbUnitInput.RIGHT_WALL) {
				m_MoveState = eMoveState.Wait;
				PlayMotion ("Idle");
			}
			this.transform.localPosition = pos;
		}

		/// <summary>
		/// 敵待機処理
		/// </summary>
		private void WaitEnemy()
		{
			//次に物理攻撃の判定を確認
			String act;
			// A pending boss bomb takes priority over walking and attacking.
			if ((act = getActionBossBomb()) != null) {
				m_MoveState = eMoveState.Bomb;
				StartCoroutine( BossBomb( act ));
				return;
			}
			// An enemy pushed behind the front line, for example by knockback, goes back to
			// walking first.
			if (this.transform.localPosition.x < m_LeftWall) {
				m_MoveState = eMoveState.Walk;
				PlayMotion ("Run");
				return;
			}
			switch (m_Info.m_Job) {
			case Common.eEnemyType.Zako:
				if (Params.checkAtkPhysical ()) {
					StartCoroutine (PhysicalAtkMotionZako ());
				}
				break;
			case Common.eEnemyType.Warrior:
				if (Params.checkAtkPhysical ()) {
					// The default case comes first, so index 0 and any unexpected value both use
					// the first combo attack.
					switch (m_AttackLoop) {
					default:
						StartCoroutine (PhysicalAtkMotionWarrior1 ());
						break;
					case 1:
						StartCoroutine (PhysicalAtkMotionWarrior2 ());
						break;
					case 2:
						StartCoroutine (PhysicalAtkMotionWarrior3 ());
						break;
					}
					// With AttackLV 3 the combo runs 0,1,2,0. With AttackLV 2 it alternates
					// attacks 1 and 2. With AttackLV 1 it always uses the first attack.
					m_AttackLoop = (m_AttackLoop + 1) % AttackLV;
				}
				break;
			case Common.eEnemyType.Magician:
				if (Params.checkAtkMagic ()) {
					StartCoroutine (MagicalAtk1Motion ());
				}
				break;
			case Common.eEnemyType.Boss:
				// The boss prefers magic and falls back to a physical attack only when magic is
				// not ready.
				if (Params.checkAtkMagic ()) {
					StartCoroutine (MagicalAtk1BossMotion ());
				} else if (Params.checkAtkPhysical ()) {
					StartCoroutine (PhysicalAtkBossMotion ());
				}
				break;
			}


			//最後に移動の状況を確認
			if (Params.checkMove() == true) {
				//lv0の敵は玉座で止まる
				if (this.transform.localPosition.x < mbUnitInput.RIGHT_WALL ) {
					// This is checked last, and it only resumes walking left of RIGHT_WALL, so an
					// enemy parked at the wall stays in Wait.
					m_MoveState = eMoveState.Walk;	//移動に切り替える
					PlayMotion ("Run");
				}
			}
		}

		/// <summary>
		/// 敵ノックバック
		/// </summary>
		private void KnockBackEnemy() {
			// The state stays KnockBack until Params reports the knockback over. WaitEnemy then
			// picks the next action.
			if (!Params.isKnockBacking ()) {
				m_MoveState = eMoveState.Wait;
			}
		}

		/// <summary>
		/// 射撃可能範囲の大きさを変更
		/// </summary>
		private void SetRangeCollider()
		{
			if( m_RangeCollider == null )	return;
			// The box width is Range percent of one percent of the screen width. For example,
			// Range 50 with width 1000 gives 5. Range is read through Params, which SetEnemyInfo
			// initialises.
			float ratio = ( Range / 100.0f );
			float scr_ratio = (King.UI.mbUIBattle_UnitMan.WIDTH * ratio) / 100f;
			Vector2 siz = m_RangeCollider.size;
			siz.x = scr_ratio;
			m_RangeCollider.size = siz;
			RectTransform rt = transform.GetComponent<RectTransform>();
			// The offset is half the rect width plus half the box width, so the box begins at the
			// rect's right edge and extends forward by its width.
			m_RangeCollider.offset = new Vector2( (rt.sizeDelta.x * 0.5f) + (scr_ratio * 0.5f), m_RangeCollider.offset.y );
		}
		/// <summary>
		/// ボスの射撃範囲と威力表現の大きさを変更
		/// </summary>
		private void SetIntervalCollider()
		{
			// This works like SetRangeCollider but uses Interval to size the second box.
			if( m_IntervalCollider == null )	return;
			float ratio = ( Interval / 100.0f );
            float scr_ratio = (King.UI.mbUIBattle_UnitMan.WIDTH * ratio) / 100f;
			Vector2 siz = m_IntervalCollider.size;
			siz.x = scr_ratio;
			m_IntervalCollider.size = siz;
			RectTransform rt = transform.GetComponent<RectTransform>();
			m_IntervalCollider.offset = new Vector2( (rt.sizeDelta.x * 0.5f) + (scr_ratio * 0.5f), m_IntervalCollider.offset.y );
		}

		/// <summary>
		/// 敵死亡演出
		/// </summary>
		/// <returns>The motion.</returns>
		private IEnumerator DeadMotion()
		{
			// Update can start this coroutine again before the object is destroyed, so the flag
			// makes later copies exit at once.
			if (m_isDeadMotion) {
				yield break;
			}
			m_isDeadMotion = true;
			var anim = GetComponentInChildren<Animator>( true );

			// Waiting one frame lets the Dead state begin before its normalizedTime is read.
			yield return null;

			//死亡サウンド
			cSe.PlayOneShot( eSeId.PUB_btl_hit );
			//ボス以外なら
			if( m_Info.m_Job != Common.eEnemyType.Boss ) {
				// A non-boss waits until 90% of the death clip, then freezes the animator so the
				// pose holds while it fades.
				while(anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f) {
					yield return null;
				}
				anim.enabled = false;
				float t = 0.0f;
				var sprites = this.gameObject.GetComponentsInChildren<SpriteMeshInstance>();
				// Alpha falls linearly over DEAD_INTERVAL (0.1 s). At t = 0.05 the alpha is 0.5,
				// and the loop ends once t passes 0.1.
				while( t <= DEAD_INTERVAL ) {
					foreach( var spr in sprites ) {
						Color color = spr.color;
						color.a = Mathf.Lerp( 1.0f, 0.0f, t / DEAD_INTERVAL );
						spr.color = color;
					}
					t += Time.deltaTime;
					yield return null;
				}

				//死亡演出だよ
				//死亡サウンド
				cSe.PlayOneShot( eSeId.PUB_btl_death );
				// The lose effect is placed at the actor's position, shifted 0.5 left.
				var eff = m_EffMan.CreateEff( King.UI.eEffKind.Lose, true );
				Vector3 pos = Params.Actor.gameObject.transform.position;
				eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
				eff.transform.localPosition = new Vector3( eff.transform.localPosition.x - 0.5f, eff.transform.localPosition.y, 0.0f );

			}
			// ボスなら
			else {
				// The aura is removed first, because Update no longer repositions it once the boss
				// is dead.
				Destroy (m_BossAura);
				// The shrink sound starts at 8% of the boss death clip.
				while (anim.GetCurrentAnimatorStateInfo (0).normalizedTime < 0.08f) {
					yield return null;
				}
				float t = 0.0f;
				var sprites = this.gameObject.GetComponentsInChildren<SpriteMeshInstance>();
				bool isEff = false;
				cSe.PlayOneShot(eSeId.PUB_btl_boss_death_shrink);
				// The 2.4 s fade runs alongside the animation but stops when the clip reaches 90%.
				// At t = 1.2 the alpha is 0.5.
				while (anim.GetCurrentAnimatorStateInfo (0).normalizedTime < 0.9f) {
					if( t <= DEAD_BOSS_INTERVAL ) {
						foreach( var spr in sprites ) {
							Color color = spr.color;
							color.a = Mathf.Lerp( 1.0f, 0.0f, t / DEAD_BOSS_INTERVAL );
							spr.color = color;
						}
					}
					t += Time.deltaTime;
					if (!isEff) {
						// isEff makes the burst effect and sound fire once, on the first frame
						// past 75% of the clip.
						if (anim.GetCurrentAnimatorStateInfo (0).normalizedTime > 0.75f) {
							var eff = m_EffMan.CreateEff( King.UI.eEffKind.BossLose, true );
							Vector3 pos = Params.Actor.gameObject.transform.position;
							eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
							eff.transform.localPosition = new Vector3( eff.transform.localPosition.x - DEAD_INTERVAL, eff.transform.localPosition.y + 1.0f, 0.0f );
							cSe.PlayOneShot(eSeId.PUB_btl_boss_death_burst);
							isEff = true;
						}
					}
					yield return null;
				}
			}
			// This teardown is shared by both paths: the lane slot is freed, the kill is counted,
			// and the object is destroyed, which also stops any coroutine still running on it.
			anim.enabled = false;
			var enemyMan = FindObjectOfType( typeof( King.UI.mbUIBattle_EnemyMan ) ) as King.UI.mbUIBattle_EnemyMan;
			// レーンの空き判定をクリアする
            enemyMan.ClearSorting( m_SortingNum );
			enemyMan.AddKillCount();
			Destroy( this.gameObject );
		}

		/// <summary>
		/// 指定したモーションを再生する（敵しか使ってない）
		/// </summary>
		private void PlayMotion( string stateName )
		{
			// The search includes inactive children, and the state restarts from time 0 even if it
			// is already playing.
			var anim = GetComponentInChildren<Animator>( true );
			if( anim == null )	return;
			// The animator is re-enabled here because DeadMotion disables it.
			anim.enabled = true;
			anim.Play( stateName, 0, 0 );
		}

		/// <summary>
		/// 状態に応じてモーションを裁定する
		/// </summary>
		private void SetMotion()
		{
			var anim = GetComponentInChildren<Animator>( true );
			if( anim == null )	return;
			// デフォルトだよ
			string stateName = "Idle";
			// States not listed here, such as KnockBack and Bomb, fall back to Idle. Both magic
			// states also keep Idle.
			switch( m_MoveState ) {
			case eMoveState.Dead:						stateName = "Dead";		break;
			case eMoveState.Wait:						stateName = "Idle" ;	break;
			case eMoveState.Walk:						stateName = "Run"; 		break;
			case eMoveState.PhysicalAtk:				stateName = "Attack"; 		break;
			case eMoveState.MagicalAtk1:				break;
			case eMoveState.MagicalAtk2:				break;
			}
			anim.enabled = true;
			anim.Play( stateName, 0, 0 );
		}

		/// <summary>
		/// 物理攻撃モーション（雑魚敵用）
		/// </summary>
		/// <returns>The atk Motion.</returns>
		private IEnumerator PhysicalAtkMotionZako()
		{
			// The state is set before the first yield. Update's switch ignores attack states, so
			// WaitEnemy cannot start a second attack while this one runs.
			Params.PhysicalAtk();
			m_MoveState = eMoveState.PhysicalAtk;
			PlayMotion( "Attack" );
			// Waiting one frame lets the Attack state begin before its progress is read.
			yield return null;
			var anim = GetComponentInChildren<Animator>( true );
			if( anim == null ) {
				yield break;
			}
			// The hit lands at 30% of the clip. Any state change before then, such as knockback or
			// death, cancels the attack without firing.
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.3f ) {
				if( m_MoveState != eMoveState.PhysicalAtk ) {
					yield break;
				}
				yield return null;
			}
			//ノックバック中なら演出キャンセル
			if( (m_MoveState == eMoveState.KnockBack) || (m_MoveState == eMoveState.Dead) ) {
				yield break;
			}
			// The shot is spawned from Params, so it carries this enemy's stats.
			m_ShotMan.createShot(King.UI.eShotKind.PhysicalShot, Params, true );
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.98f){
				if( m_MoveState != eMoveState.PhysicalAtk ) {
					yield break;
				}
				yield return null;
			}
			// Only the zako path returns to Idle explicitly; the warrior and boss paths just set
			// Wait.
			m_MoveState = eMoveState.Wait;
			PlayMotion( "Idle" );
		}
		/// <summary>
		/// 物理攻撃モーション（戦士用）
		/// </summary>
		/// <returns>The atk Motion.</returns>
		private IEnumerator PhysicalAtkMotionWarrior1()
		{
			// The slash effect is created before the animation starts, so every cancel before the
			// hit must destroy it.
			Params.PhysicalAtk();
			m_MoveState = eMoveState.PhysicalAtk;

			var eff = m_EffMan.CreateEff( King.UI.eEffKind.Attack, true );
			Vector3 pos = Params.Actor.gameObject.transform.position;
			eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
			// The 180° turn about Y mirrors the effect so it faces the enemy's direction of
			// travel.
			eff.transform.Rotate (new Vector3 (0.0f, 180.0f, 0.0f));
			eff.transform.localScale = Vector3.one * Scale;

			PlayMotion( "Attack" );
			yield return null;

			var anim = GetComponentInChildren<Animator>( true );
			if( anim == null ) {
				yield break;
			}
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.3f ) {
				if( m_MoveState != eMoveState.PhysicalAtk ) {
					m_EffMan.DestroyEff (eff);
					yield break;
				}
				yield return null;
			}
			//ノックバック中なら演出キャンセル
			if( (m_MoveState == eMoveState.KnockBack) || (m_MoveState == eMoveState.Dead) ) {
				m_EffMan.DestroyEff (eff);
				yield break;
			}

			// After the hit, the shot is parented under the effect without keeping world position,
			// so it rides with the slash. A later cancel leaves the effect in place.
			cSe.PlayOneShot (eSeId.PUB_btl_slash_rank1);
			var shot = m_ShotMan.createShot( King.UI.eShotKind.PhysicalShot, Params, true );
			shot.transform.SetParent( eff.transform, false );
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.98f){
				if( m_MoveState != eMoveState.PhysicalAtk ) {
					yield break;
				}
				yield return null;
			}
			m_MoveState = eMoveState.Wait;
		}
		private IEnumerator PhysicalAtkMotionWarrior2()
		{
			Params.PhysicalAtk();
			m_MoveState = eMoveState.PhysicalAtk;

			// This is the same flow as the first combo attack but with the second effect, the
			// "Attack2" state and the rank-2 slash sound.
			var eff = m_EffMan.CreateEff( King.UI.eEffKind.EnemyAttack02, true );
			Vector3 pos = Params.Actor.gameObject.transform.position;
			eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
			eff.transform.Rotate (new Vector3 (0.0f, 180.0f, 0.0f));
			eff.transform.localScale = Vector3.one * Scale;

			PlayMotion( "Attack2" );
			yield return null;

			var anim = GetComponentInChildren<Animator>( true );
			if( anim == null ) {
				yield break;
			}
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.3f ) {
				if( m_MoveState != eMoveState.PhysicalAtk ) {
					m_EffMan.DestroyEff (eff);
					yield break;
				}
				yield return null;
			}
			//ノックバック中なら演出キャンセル
			if( (m_MoveState == eMoveState.KnockBack) || (m_MoveState == eMoveState.Dead) ) {
				m_EffMan.DestroyEff (eff);
				yield break;
			}

			cSe.PlayOneShot (eSeId.PUB_btl_slash_rank2);
			var shot = m_ShotMan.createShot( King.UI.eShotKind.PhysicalShot, Params, true );
			shot.transform.SetParent( eff.transform, false );
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.98f){
				if( m_MoveState != eMoveState.PhysicalAtk ) {
					yield break;
				}
				yield return null;
			}
			m_MoveState = eMoveState.Wait;
		}
		private IEnumerator PhysicalAtkMotionWarrior3()
		{
			Params.PhysicalAtk();
			m_MoveState = eMoveState.PhysicalAtk;

			// This is the third combo step, using the "Attack3" state and the rank-3 slash sound.
			var eff = m_EffMan.CreateEff( King.UI.eEffKind.EnemyAttack03, true );
			Vector3 pos = Params.Actor.gameObject.transform.position;
			eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
			eff.transform.Rotate (new Vector3 (0.0f, 180.0f, 0.0f));
			eff.transform.localScale = Vector3.one * Scale;

			PlayMotion( "Attack3" );
			yield return null;

			var anim = GetComponentInChildren<Animator>( true );
			if( anim == null ) {
				yield break;
			}
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.3f ) {
				if( m_MoveState != eMoveState.PhysicalAtk ) {
					m_EffMan.DestroyEff (eff);
					yield break;
				}
				yield return null;
			}
			//ノックバック中なら演出キャンセル
			if( (m_MoveState == eMoveState.KnockBack) || (m_MoveState == eMoveState.Dead) ) {
				m_EffMan.DestroyEff (eff);
				yield break;
			}

			cSe.PlayOneShot (eSeId.PUB_btl_slash_rank3);
			var shot = m_ShotMan.createShot( King.UI.eShotKind.PhysicalShot, Params, true );
			shot.transform.SetParent( eff.transform, false );
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.98f){
				if( m_MoveState != eMoveState.PhysicalAtk ) {
					yield break;
				}
				yield return null;
			}
			m_MoveState = eMoveState.Wait;
		}

		/// <summary>
		/// 物理攻撃モーション（ボス用）
		/// </summary>
		/// <returns>The atk Motion.</returns>
		private IEnumerator PhysicalAtkBossMotion()
		{
			// The boss does not start a physical attack while a magic attack is in progress.
			if (m_MoveState == eMoveState.MagicalAtk1) {
				yield break;
			}
			m_MoveState = eMoveState.PhysicalAtk;
			Params.PhysicalAtk();
			PlayMotion( "Attack" );
			yield return null;
			var anim = GetComponentInChildren<Animator>( true );
			if( anim == null ) {
				yield break;
			}
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.3f ) {
				if( m_MoveState != eMoveState.PhysicalAtk ) {
					yield break;
				}
				yield return null;
			}
			//ノックバック中なら演出キャンセル
			if( (m_MoveState == eMoveState.KnockBack) || (m_MoveState == eMoveState.Dead) ) {
				yield break;
			}
			// Unlike the warrior attacks, the effect is created only after the hit point, so a
			// cancel has nothing to clean up.
			var eff = m_EffMan.CreateEff( King.UI.eEffKind.Attack, true );
			// The effect is anchored to a nested child bone of the actor, not to the actor's
			// origin.
			Vector3 pos = Params.Actor.gameObject.transform.GetChild(0).GetChild(0).GetChild(1).position;
			eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
			eff.transform.Rotate( new Vector3( 0.0f, 180.0f, 0.0f ));
			eff.transform.localScale = Vector3.one * Scale;
			cSe.PlayOneShot( eSeId.PUB_btl_slash_rank3 );
			{
				var shot = m_ShotMan.createShot(King.UI.eShotKind.PhysicalShot, Params, true );
				shot.transform.SetParent( eff.transform, false );
			}
			// The effect follows the bone for as long as the "Boss_Battle_02" clip plays. The
			// Length check avoids indexing an empty clip list during a transition.
			while ((anim.GetCurrentAnimatorClipInfo (0).Length != 0) && (anim.GetCurrentAnimatorClipInfo (0) [0].clip.name == "Boss_Battle_02")) {
				if (m_MoveState != eMoveState.PhysicalAtk) {
					yield break;
				}
				pos = Params.Actor.gameObject.transform.GetChild(0).GetChild(0).GetChild(1).position;
				eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
				yield return null;
			}
			// The coroutine then waits out the "Boss_battle_07" clip before returning to Wait,
			// without watching for state changes.
			if (m_Info.m_Job == Common.eEnemyType.Boss) {
				while ((anim.GetCurrentAnimatorClipInfo (0).Length != 0) && (anim.GetCurrentAnimatorClipInfo (0) [0].clip.name == "Boss_battle_07")) {
					yield return null;
				}
			}
			m_MoveState = eMoveState.Wait;
		}

		/// <summary>
		/// 魔法攻撃１モーション
		/// </summary>
		/// <returns>The atk1 Motion.</returns>
		private IEnumerator MagicalAtk1Motion()
		{
			// The Call effect appears at 50% of the clip, offset 1 right and 0.8 up, and the
			// meteor drops right after it.
			Params.MagicAtk1();
			m_MoveState = eMoveState.MagicalAtk1;
			PlayMotion( "Attack" );
			yield return null;
			var anim = GetComponentInChildren<Animator>( true );
			if( anim == null ) {
				yield break;
			}
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.5f ) {
				if( m_MoveState != eMoveState.MagicalAtk1 ) {
					yield break;
				}
				yield return null;
			}
			//エフェクト群
			{
				var eff = m_EffMan.CreateEff( King.UI.eEffKind.Call, true );
				Vector3 pos = Params.Actor.gameObject.transform.position;
				eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
				eff.transform.localPosition = new Vector3(eff.transform.localPosition.x + 1.0f, eff.transform.localPosition.y + 0.8f, 0.0f);
				eff.transform.localScale = Vector3.one * Scale;
			}
			King.UI.eEffKind kind_meteor;
			King.UI.eShotKind skind_meteor;
			// AttackLV picks the meteor size. Any value other than 2 or 3 uses the small meteor.
			switch (AttackLV) {
			case 1:	// 小さいタイプ
			default:
				kind_meteor = King.UI.eEffKind.Meteor;
				skind_meteor = King.UI.eShotKind.Magic1Shot_s;
				cSe.PlayOneShot (eSeId.PUB_btl_meteo_rank1);
				break;
			case 2:	// 中くらいタイプ
				kind_meteor = King.UI.eEffKind.Meteor02;
				skind_meteor = King.UI.eShotKind.Magic1Shot_m;
				cSe.PlayOneShot (eSeId.PUB_btl_meteo_rank2);
				break;
			case 3:	// 大きいタイプ
				kind_meteor = King.UI.eEffKind.Meteor03;
				skind_meteor = King.UI.eShotKind.Magic1Shot_l;
				cSe.PlayOneShot (eSeId.PUB_btl_meteo_rank3);
				break;
			}
			var eff2 = m_EffMan.CreateEff( kind_meteor, true );
			Vector3 finishPos = m_Params.GetNearTargetPos( Params.Actor.gameObject.transform.position );
			// The landing point is the nearest target's position shifted 205 left in the actor's
			// space, before conversion to effect space.
			finishPos.x -= 205.0f;
			eff2.transform.position = m_EffMan.CalculationEffPos( new Vector2( finishPos.x, finishPos.y ));
			eff2.transform.Rotate( new Vector3( 0.0f, 180.0f, 0.0f ));
			cSe.PlayOneShot( eSeId.PUB_btl_meteo_hit );
			{
				var shot = m_ShotMan.createShot( skind_meteor, Params, true );
				shot.transform.SetParent( eff2.transform );
				// The shot is parented under the meteor, and both are handed to PlayMeteor
				// together.
				m_EffMan.PlayMeteor( eff2, shot );
			}
			// The coroutine returns to Wait at 90% of the clip unless another state has taken
			// over.
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.9f){
				if( m_MoveState != eMoveState.MagicalAtk1 ) {
					yield break;
				}
				yield return null;
			}
			m_MoveState = eMoveState.Wait;
		}
		/// <summary>
		/// 魔法攻撃１モーション
		/// </summary>
		/// <returns>The atk1 Motion.</returns>
		private IEnumerator MagicalAtk1BossMotion()
		{
			// A boss already in a physical attack skips magic.
			if (m_MoveState == eMoveState.PhysicalAtk) {
				yield break;
			}
			Params.MagicAtk1();
			m_MoveState = eMoveState.MagicalAtk1;
			PlayMotion( "Magic" );
			yield return null;
			var anim = GetComponentInChildren<Animator>( true );
			if( anim == null ) {
				yield break;
			}
			// The boss uses the "Magic" state. Call appears at 35% of the clip, offset 0.75 left
			// and 2.3 up.
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.35f ) {
				if( m_MoveState != eMoveState.MagicalAtk1 ) {
					yield break;
				}
				yield return null;
			}
			//エフェクト群
			{
				var eff = m_EffMan.CreateEff( King.UI.eEffKind.Call, true );
				Vector3 pos = Params.Actor.gameObject.transform.position;
				eff.transform.position = m_EffMan.CalculationEffPos( new Vector2( pos.x, pos.y ));
				eff.transform.localPosition = new Vector3(eff.transform.localPosition.x - 0.75f, eff.transform.localPosition.y + 2.3f, 0.0f);
				eff.transform.localScale = Vector3.one * Scale;
			}
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.75f){
				if( m_MoveState != eMoveState.MagicalAtk1 ) {
					yield break;
				}
				yield return null;
			}
			// The boss always drops the large meteor with Magic1Shot, at 75% of the clip.
			var eff2 = m_EffMan.CreateEff( King.UI.eEffKind.Meteor03, true );
			Vector3 finishPos = m_Params.GetNearTargetPos( Params.Actor.gameObject.transform.position );
			finishPos.x -= 205.0f;
			eff2.transform.position = m_EffMan.CalculationEffPos( new Vector2( finishPos.x, finishPos.y ));
			eff2.transform.Rotate( new Vector3( 0.0f, 180.0f, 0.0f ));
			cSe.PlayOneShot (eSeId.PUB_btl_meteo_rank3 );
			{
				var shot = m_ShotMan.createShot( King.UI.eShotKind.Magic1Shot, Params, true );
				shot.transform.SetParent( eff2.transform );
				m_EffMan.PlayMeteor( eff2, shot );
			}
			// The coroutine waits through "Boss_battle_06" and then "Boss_battle_08", and exits
			// early if the state changes.
			while (((anim.GetCurrentAnimatorClipInfo (0) [0].clip.name == "Boss_battle_06"))) {
				if( m_MoveState != eMoveState.MagicalAtk1 ) {
					yield break;
				}
				yield return null;
			}
			while (((anim.GetCurrentAnimatorClipInfo (0) [0].clip.name == "Boss_battle_08"))) {
				if( m_MoveState != eMoveState.MagicalAtk1 ) {
					yield break;
				}
				yield return null;
			}

			m_MoveState = eMoveState.Wait;
		}

		/// <summary>
		/// ノックバックモーション
		/// </summary>
		/// <returns>The motion.</returns>
		private IEnumerator DamageMotion()
		{
			// Zako enemies have no knockback animation.
			if( m_Info.m_Job == Common.eEnemyType.Zako ) {
				yield break;
			}
			// Magicians use the "Damage" state and everyone else uses "damage". Animator state
			// names are case-sensitive.
			PlayMotion( (m_Info.m_Job == Common.eEnemyType.Magician) ? "Damage" : "damage" );
			yield return null;
			var anim = GetComponentInChildren<Animator>( true );
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f ){
				yield return null;
			}
			// The coroutine never changes m_MoveState; KnockBackEnemy decides when to return to
			// Wait.
			yield return new WaitForSeconds (0.5f);

		}

		private IEnumerator DamageMotion2()
		{
			// This is a short flinch. At 30% of the clip a walking enemy has its Run animation
			// restored, while a waiting one keeps the flinch pose.
			if( m_Info.m_Job == Common.eEnemyType.Zako ) {
				yield break;
			}
			PlayMotion( "Damage2" );
			yield return null;
			var anim = GetComponentInChildren<Animator>( true );
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.3f ){
				yield return null;
			}
			if (m_MoveState == eMoveState.Walk || m_MoveState == eMoveState.HealWalk) {
				PlayMotion ("Run");
			}

		}

		/// <summary>
		/// 次のテーブルを取得
		/// </summary>
		/// <returns>The action boss bomb.</returns>
		private string getActionBossBomb()
		{
			// Only the current entry is tested, so thresholds fire strictly in table order. A null
			// entry stops all later ones, since only BossBomb advances the index.
			if (m_TableThinkBossBomb == null) {
				return( null );
			}
			if (m_IndexThinkBossBomb >= m_TableThinkBossBomb.Length) {
				return (null);
			}
            var entry = m_TableThinkBossBomb[m_IndexThinkBossBomb];
            if( entry == null ) {
				return( null );
            }
			// The action fires once the HP fraction falls below _hp percent. With _hp 50, HP 400
			// of 1000 (0.4) fires it, but HP 500 (0.5) does not.
			if ((float)this.HP / (float)this.MaxHP >= entry._hp / 100f) {
				return (null);
			}
			return (entry._action);
        }

		/// <summary>
		/// メテオでビッグバン制御中
		/// </summary>
		/// <returns>The bomb.</returns>
		private IEnumerator BossBomb( string action )
		{
			// The index advances as the entry is taken, so a knockback that ends in Wait while the
			// beam plays cannot start the same entry twice.
			m_IndexThinkBossBomb++;
			PlayMotion ("Boss_Attack");
			yield return null;
			var anim = GetComponentInChildren<Animator>( true );
			// The beam appears at 70% of the "Boss_Attack" clip.
			while( anim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.7f ){
				yield return null;
			}

			var eff = m_EffMan.CreateEff( King.UI.eEffKind.GodBeam, true );
			eff.transform.Rotate( new Vector3( 0.0f, 180.0f, 0.0f ));
			cSe.PlayOneShot( eSeId.PUB_btl_panishment );
			cSe.PlayOneShot( eSeId.PUB_btl_panishment_hit );
			// The coroutine waits until the beam effect object has been destroyed elsewhere.
			// Unity's null check reports destroyed objects as null.
			while( eff != null ) {
				yield return null;
			}
			// A boss killed while the beam played neither bombs nor leaves Dead.
			if( m_MoveState == eMoveState.Dead ) {
				yield break;
			}

			// Params applies the table action only after the beam finishes, and the boss then
			// returns to Wait.
			m_Params.BossBomb( action );
			m_MoveState = eMoveState.Wait;
		}
	}
}
