/*
 * Plays open and close effects on a UI panel: slide, left slide, scale, fade, combinations of
 * these, a scene fade, or an Animator clip. startDirection sets m_state and loads m_timer with the
 * duration. LateUpdate then counts m_timer down, and the update methods turn the remaining time
 * into a 0 to 1 rate that moves, scales or fades the base transform and the interlocked
 * transforms. Starting an effect switches input off through cEventSystemManager, and the end of
 * the countdown, OnDisable or OnDestroy switch it back on. Interlocked directions are started,
 * skipped and preset together with this one.
 */
using System.Collections;
using UnityEngine;
namespace King.Common{
public class mbUICommonDirection : MonoBehaviour {
	/// <summary>
	/// None makes LateUpdate do nothing; the two Reset states are only held for one LateUpdate call
	/// inside setDirectionFirstState.
	/// </summary>
	protected eDirectionState		m_state;							// 状態
	/// <summary>
	/// Remaining time, loaded with m_directionTime_sec and counted down to 0; LateUpdate does
	/// nothing once it is 0 or less.
	/// </summary>
	protected float					m_timer;							// 経過時間

	/// <summary>
	/// If left empty it is filled on first use: slide and scale take the first active child not
	/// named PanelMask and not containing Dummy, while fade falls back to this transform.
	/// </summary>
	[SerializeField]
	[Tooltip("スライド,スケールする際の起点オブジェクト")]
	protected Transform				m_baseObjTrans;						// スライドやスケールの起点となるオブジェクト

	/// <summary>
	/// Each entry gets the same x position or scale as the base; empty entries are skipped.
	/// </summary>
	[SerializeField]
	[Tooltip("スライド,スケールする際に連動させるオブジェクト")]
	protected Transform[]			m_interlockObjTranses;				// スライドやスケールの際に動きを合わせるオブジェクト

	/// <summary>
	/// These receive the same start, skip and first-state calls, always as non-outer calls, so only
	/// the outermost startDirection switches input off at start.
	/// </summary>
	[SerializeField]
	[Tooltip("スライド,スケールする際に連動させる演出")]
	protected mbUICommonDirection[]	m_interlockDirections;				// スライドやスケールの際に動きを合わせる演出

	[SerializeField]
	[Tooltip("アニメーションさせる際のAnimator")]
	protected Animator				m_animator;							// アニメーターコンポーネント
	[SerializeField]
	[Tooltip("インアニメーションのキー")]
	protected string				m_inAnimKey;						// アニメーションのキー
	[SerializeField]
	[Tooltip("アウトアニメーションのキー")]
	protected string				m_outAnimKey;						// アニメーションのキー
	/// <summary>
	/// Taken from layer 0's current state when an animation effect starts.
	/// </summary>
	protected int					m_animationHash;					// アニメーションのハッシュID
	/// <summary>
	/// When true, the end of the countdown deactivates this GameObject.
	/// </summary>
	protected bool					m_isCloseFinishDirection;
	/// <summary>
	/// Latched true once the Animator reports the clip finished, so the animation case stops
	/// extending the timer.
	/// </summary>
	bool							m_isFinishAnim;

	/// <summary>
	/// Zero turns every effect off: startDirection and setDirectionFirstState return at once, which
	/// also keeps getRate from dividing by it.
	/// </summary>
	[SerializeField]
	[Tooltip("演出時間")]
	protected float					m_directionTime_sec	= 0.15f;		// 演出時間

	[SerializeField]
	[Tooltip("開く際の演出")]
	protected eDirectionType		m_inDirectionType	= eDirectionType.スライド_透明;			// 開く際の演出

	[SerializeField]
	[Tooltip("閉じる際の演出")]
	protected eDirectionType		m_outDirectionType	= eDirectionType.スライド_透明;			// 閉じる際の演出
	
	/// <summary>
	/// Offset in local x at the hidden end of a slide; the right slide uses +distance and the left
	/// slide -distance.
	/// </summary>
	[SerializeField]
	[Tooltip("スライドする際の距離")]
	protected float					m_SlideDistance = 250.0f;			// スライドする際の距離

	/// <summary>
	/// Smallest size of the scale effect: an opening panel grows from 0.75 to 1 and a closing one
	/// shrinks back to 0.75.
	/// </summary>
	protected float					m_DefaultScale  = 0.75f;

	[SerializeField]
	[Tooltip("演出開始時にリストを初期化する")]
	protected bool					m_clearListsByStartDirection;

	[SerializeField]
	[Tooltip("他画面から遷移してきた際に演出を自動で再生するか")]
	protected bool					m_isRunAutoIn	= true;
	[SerializeField]
	[Tooltip("他画面に遷移する際に演出を自動で再生するか")]
	protected bool					m_isRunAutoOut	= true;
    
	[SerializeField]
	protected bool					m_enableFadeModel;
    
	/// <summary>
	/// Found or added on the base object by the fade effect when left empty.
	/// </summary>
	[SerializeField]
	protected CanvasGroup m_canvasGroup;

	/// <summary>
	/// 演出の状態
	/// </summary>
	protected enum eDirectionState {
		None,															// 演出中ではない
		InDirection,													// 開く際の演出
		OutDirection,													// 閉じる際の演出
		InReset,														// 開く際の演出だが、最終地点を調整するため、特殊演出
		OutReset,														// 閉じる際の演出だが、最終地点を調整するため、特殊演出
	}
	/// <summary>
	/// 演出の種類
	/// </summary>
	public enum eDirectionType {
		なし,
		スライド,
		スケール,
		透明,
		暗転,
		スケール_透明,
		スライド_透明,
		アニメーション,
		スライド_左
	}
	
	/// <summary>
	/// スライドする際の距離
	/// </summary>
	public float slideDistance {
		set { m_SlideDistance	= value; }
		get { return m_SlideDistance; }
	}

	/// <summary>
	/// 指定された演出タイプは遷移時に自動で再生する設定になっているか
	/// 是非の問題は、キチンとそれぞれの派生クラス内で処理しておかないと、 【自動/手動】で悩ませる事になる為、活用時、十分に注意する事
	/// </summary>
	public bool isRunAuto( bool isInDirection ) {
		return (isInDirection)? m_isRunAutoIn : m_isRunAutoOut;
	}

	/// <summary>
	/// 演出中か
	/// </summary>
	public bool isRunDirection() {
		// An inactive GameObject counts as idle, so a panel that deactivated itself at the end of
		// a close effect reports false.
		return gameObject.activeSelf && ( m_state != eDirectionState.None );
	}
	/// <summary>
	/// オープン演出中か
	/// </summary>
	public bool isInDirection() {
		return m_state == eDirectionState.InDirection;
	}
	
	/// <summary>
	/// getRate returns m_timer / duration for opening states, falling from 1 to 0 as the timer runs
	/// down, and 1 minus that for closing states, rising from 0 to 1; so rate 0 is the panel's
	/// resting pose and 1 its hidden pose.
	/// </summary>
	public float getDirectionRate() {
		return getRate ();
	}
	
	/// <summary>
	/// Disabling or destroying mid-effect would otherwise leave input switched off, since
	/// LateUpdate no longer runs to switch it back on.
	/// </summary>
	private void OnDisable() {
		resetStatus();
	}

	private void OnDestroy() {
		resetStatus();
	}

	private void resetStatus() {
		
		// An idle direction leaves the input switch alone.
		if (m_state == eDirectionState.None) {
			return;
		}

		cEventSystemManager.enableEventSystem = true;
	}

	/// <summary>
	/// Unlike OnDisable, this also clears state and timer, so LateUpdate stops and isRunDirection
	/// reports false.
	/// </summary>
	public void resetDirection() {
		resetStatus();
		m_state = eDirectionState.None;
		m_timer = 0.0f;
	}
	
	/// <summary>
	/// 遅延させて演出実行
	/// </summary>
	public void delayRunDirection(bool isInDirection, bool closeFinishDirection, float delayTime_sec, bool setFirstState = true) {
		
		if (!gameObject.activeSelf || !enabled) {
			// 非アクティブの場合、Coroutine実行すると以降無効になるので、処理しない
			return;
		}
		
		StartCoroutine( delayCoroutine(isInDirection, closeFinishDirection, delayTime_sec, setFirstState));
	}

	/// <summary>
	/// With setFirstState the panel snaps to the effect's first frame at once and stays there
	/// through the delay.
	/// </summary>
	IEnumerator delayCoroutine(bool isInDirection, bool closeFinishDirection, float delayTime_sec, bool setFirstState = true){
		if( setFirstState ){
			this.setDirectionFirstState( isInDirection );
		}
		
		// Counts the delay down in scaled time; if anything starts this direction meanwhile, the
		// delayed start is dropped.
		while (delayTime_sec > 0.0f) {
			delayTime_sec -= Time.deltaTime;
			if (isRunDirection()) {
				yield break;
			}
			yield return null;
		}
		
		// Checked again because another start could happen during the last waited frame; the
		// delayed start runs as the outer call.
		if (!isRunDirection ()) {
			startDirection (isInDirection, closeFinishDirection, true);
		}
	}

	/// <summary>
	/// Jumps to the effect's end pose: as the outer call it first starts the effect, which also
	/// starts the interlocked directions, then finishes it within one LateUpdate.
	/// </summary>
	public void skipDirection(bool isInDirection, bool closeFinishDirection=false, bool isParentDirection = true) {

		if (isParentDirection) {
			this.startDirection (isInDirection, closeFinishDirection, isParentDirection);
		}
		
		// One frame's time step takes this below zero inside updateDirection, which clamps it to
		// 0, applies the end pose and runs the end-of-effect steps.
		m_timer = 0.0001f;
		LateUpdate();


		// Passing false keeps the interlocked directions from starting again, since the outer
		// startDirection already started them.
		for (int i = 0; i < m_interlockDirections.Length; ++i) {
			if (m_interlockDirections [i]) {
				m_interlockDirections [i].skipDirection (isInDirection, false, false);
			}
		}
	}

	/// <summary>
	/// 演出開始
	/// </summary>
	public void startDirection(bool isInDirection, bool closeFinishDirection=false, bool isParentDirection = true) {
		//---------------------------------------------------------------------------------------
		// 演出の開始処理を行う
		//---------------------------------------------------------------------------------------

		if(!gameObject.activeSelf || !enabled){
			// 非アクティブの場合、Coroutine実行すると以降無効になるので、処理しない
			return;
		}
		
		// 演出時間0が演出無しとして設定されている場合は処理を行わない。
		if( m_directionTime_sec == 0.0f ){
			return;
		}

		eDirectionType type = isInDirection? m_inDirectionType : m_outDirectionType;

		// 演出タイプが「なし」の場合は処理を行わない
		if( type == eDirectionType.なし ){
			return;
		}

		// 状態を再生中に変更
		m_state = isInDirection? eDirectionState.InDirection : eDirectionState.OutDirection;

		// タイマー初期化
		m_timer = m_directionTime_sec;

		m_isCloseFinishDirection = closeFinishDirection;

		// Cleared so a new animation effect waits for its own clip to finish.
		m_isFinishAnim = false;

		// 状態ごとに追加処理
		switch( m_state ){
			case eDirectionState.None : {
				// 処理なし
				}return;
				
			// The scene fade is requested from mbSceneController: opening calls CallFadeOut and
			// closing calls CallFadeIn, and updateDirection then waits for the matching
			// IsFadeOutEnd or IsFadeInEnd.
			case eDirectionState.InDirection : {	
				if( m_inDirectionType == eDirectionType.暗転 ){
					(GameObject.FindObjectOfType( typeof( mbSceneController ) ) as mbSceneController).CallFadeOut();
				}
				if (m_inDirectionType == eDirectionType.アニメーション) {
					setAnimation(isInDirection);
				}
				}break;

			case eDirectionState.OutDirection : {
				if( m_outDirectionType == eDirectionType.暗転 ){
					(GameObject.FindObjectOfType( typeof( mbSceneController ) ) as mbSceneController).CallFadeIn();
				}
				if (m_outDirectionType == eDirectionType.アニメーション) {
					setAnimation(isInDirection);
				}
				}break;
		}

		// Interlocked directions are started with false below, so only the outermost call switches
		// input off here.
		if (isParentDirection) {
			cEventSystemManager.enableEventSystem = false;
		}
		// ここで一度更新を行っておかないと、一瞬隠れる状況になる。
		LateUpdate();
		

		// 連動させる演出達の演出を開始
		if( m_interlockDirections != null ){
			for( int i = 0; i < m_interlockDirections.Length; ++i ){
				if( m_interlockDirections[i] ){
					m_interlockDirections[i].startDirection( isInDirection, false, false);
				}
			}
		}
	}
	
	void resetClearList(){
    }

	/// <summary>
	/// A negative directionTime, the default, keeps the current duration; 0 turns effects off.
	/// </summary>
	public void setDirectionParam( eDirectionType inDirectionType, eDirectionType outDirectionType, float directionTime = -1.0f ){

		m_inDirectionType	= inDirectionType;
		m_outDirectionType	= outDirectionType;
		m_directionTime_sec	= (directionTime >= 0.0f)? directionTime : m_directionTime_sec;
	}

	public void setBaseObjTrans( Transform transform ){
		m_baseObjTrans = transform;
	}

	/// <summary>
	/// 演出開始セット
	/// </summary>
	public void setDirectionFirstState( bool isInDirection ) {
		//--------------------------------------------------------------------------------------
		// 指定状態の一番最初の状態に設定する
		//--------------------------------------------------------------------------------------

		// A duration of 0 means no effect (see startDirection), so there is no first state either.
		if( !enabled || m_directionTime_sec == 0.0f ){
			return;
		}
		
		// 状態を指定演出に変更
		m_state = isInDirection? eDirectionState.InReset : eDirectionState.OutReset;
		
		// タイマー初期化
		m_timer = 10.0f;
		
		// 更新処理
		LateUpdate();
		
		// タイマー終了
		m_timer = 0.0f;

		// なしに設定する
		m_state = eDirectionState.None;
		
		// 連動させる演出達の演出をセット
		if (m_interlockDirections != null) {
			// This panel now sits in its first-frame pose with the state back at None; each
			// interlocked direction runs its own Reset pass.
			foreach (var dir in m_interlockDirections) {
				if (dir != null) {
					dir.setDirectionFirstState(isInDirection);
				}
			}
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void LateUpdate() {
		// A timer of 0 or less means there is nothing to play.
		if( m_timer <= 0.0f ){
			return;
		}
		
		// 演出中は、EventSystemを無効にして誤動作しない様に
		// Only a running In or Out effect turns it off, since only its end below turns it back on.
        if (m_inDirectionType != eDirectionType.アニメーション &&
            m_outDirectionType != eDirectionType.アニメーション &&
            (m_state == eDirectionState.InDirection || m_state == eDirectionState.OutDirection)) {
            cEventSystemManager.enableEventSystem = false;
        }
		
		// 状態ごとに更新
		switch( m_state ){
		case eDirectionState.None		:return;

		case eDirectionState.InDirection :
		case eDirectionState.InReset : {
				updateDirection( m_inDirectionType );
			}break;

		case eDirectionState.OutDirection :
		case eDirectionState.OutReset : {
				updateDirection( m_outDirectionType );
			}break;
		}


		// End of the countdown. Deactivating the GameObject runs OnDisable at once, which switches
		// input on while the state is still In or Out.
		if (m_timer <= 0.0f) {
			if( m_isCloseFinishDirection ){
				gameObject.SetActive( false );
			}
			m_state = eDirectionState.None;

			// EventSystemを有効にする
			cEventSystemManager.enableEventSystem = true;
		}
	}

	/// <summary>
	/// 現在の演出を描画する
	/// </summary>
	protected void updateDirection( eDirectionType directionType ) {

		//---------------------------------------------------------------------------------------
		// 経過時間の計算
		//---------------------------------------------------------------------------------------

		switch( m_state ){
		// Only In and Out count down. The Reset states keep the 10 set by setDirectionFirstState,
		// which the clamp below turns into the full duration, so getRate gives the first frame: an
		// opening slide of 250 sits at x = 250 and a closing one at x = 0.
		case eDirectionState.InDirection :
		case eDirectionState.OutDirection :
			// While the game is paused (time scale near 0) unscaled time is used so UI effects
			// still play. Frames of 20 ms or more advance only 16 ms, so a slow frame slows the
			// effect rather than skipping it: a 0.15 s effect at 30 fps takes about 10 frames,
			// near 0.33 s.
			if(Time.timeScale < 0.001f){
				m_timer -= Time.unscaledDeltaTime;
			}
			else if(Time.deltaTime < 0.02f){
				m_timer -= Time.deltaTime;		// 経過時間
			}
			else{
				m_timer -= 0.016f;				// 経過時間
			}
			break;
		}
		// Keeps the rate between 0 and 1 for the formulas below.
		m_timer = Mathf.Clamp( m_timer, 0.0f, m_directionTime_sec );

		
		//---------------------------------------------------------------------------------------
		// 各演出タイプ毎に処理を行う(0〜1の値がその演出に於ける経過時間を表す)
		//---------------------------------------------------------------------------------------
		switch( directionType ){
		// Ends the effect in this LateUpdate.
		case eDirectionType.なし:
			m_timer = 0.0f;
			return;
		
		case eDirectionType.スケール:
			updateScaleDirection();
			return;

		case eDirectionType.スライド:
			updateSlideDirection();
			return;

		case eDirectionType.透明:
			updateClearDirection();
			return;

		case eDirectionType.スライド_透明:
			updateSlideDirection();
			updateClearDirection();
			return;
			
		case eDirectionType.スケール_透明:
			updateScaleDirection();
			updateClearDirection();
			return;

		// The duration plays no part here: the timer is held at 1 until the scene controller
		// reports the fade done, then set to 0.
		case eDirectionType.暗転:
			bool endFade = false;
			if (m_state == eDirectionState.InDirection) {
				endFade = (GameObject.FindObjectOfType( typeof( mbSceneController ) ) as mbSceneController).IsFadeOutEnd;
			} else {
				endFade = (GameObject.FindObjectOfType( typeof( mbSceneController ) ) as mbSceneController).IsFadeInEnd;
			}
			if(endFade){
				m_timer = 0.0f;
			}
			else{
				m_timer = 1.0f;
			}

			return;


		case eDirectionType.アニメーション:
			// 終了までの処理
			if (getFinishAnim()) {
				m_isFinishAnim = true;
			}
			// タイマーの経過
			if (!m_isFinishAnim && m_timer <= 0.0f) {
				m_timer = Time.deltaTime + 0.02f;
			}
			return;

		case eDirectionType.スライド_左:
			updateLeftSlideDirection();
			return;
        }
    }

	/// <summary>
	/// スケール演出をおこなう
	/// </summary>
	protected void updateScaleDirection() {
		if( searchBaseObjTrans () == false ){
			return;
		}
		
		// Maps rate 1 to m_DefaultScale and rate 0 to 1: with the default 0.75, rate 0.4 gives (1
		// - 0.4) · 0.25 + 0.75 = 0.9.
		Vector3 scale = Vector3.one * ((-getRate() + 1.0f)*(1.0f - m_DefaultScale) + m_DefaultScale);
		m_baseObjTrans.localScale = scale;
		
		if( m_interlockObjTranses == null ){
			return;
		}
		
		for( int i = 0; i < m_interlockObjTranses.Length; ++i ){
			if( m_interlockObjTranses[i] == null ){
				continue;
			}
			
			m_interlockObjTranses[i].localScale = scale;
		}
	}

	/// <summary>
	/// スライド演出を行う
	/// </summary>
	protected void updateSlideDirection() {
		
		if( searchBaseObjTrans () == false ){
			return;
		}
		
		// Only x changes; y and z keep their current values.
		Vector3 pos = m_baseObjTrans.localPosition;
		pos.x = calculateSlidePosition ();
		m_baseObjTrans.localPosition = pos;
		
		if( m_interlockObjTranses == null ){
			return;
		}
		
		for( int i = 0; i < m_interlockObjTranses.Length; ++i ){
			if( m_interlockObjTranses[i] == null ){
				continue;
			}
			
			pos = m_interlockObjTranses[i].localPosition;
			// Each interlocked transform gets the same absolute x, not an offset from its own
			// position.
			pos.x = calculateSlidePosition ();
			m_interlockObjTranses[i].localPosition = pos;
		}
	}
	
	/// <summary>
	/// スライド演出を行う
	/// </summary>
	private float calculateSlidePosition() {
		// Squared rate: an opening slide starts at m_SlideDistance and eases in to 0, and a
		// closing slide speeds up from 0 out to the distance. Halfway, rate 0.5 gives 250 · 0.25 =
		// 62.5.
		return m_SlideDistance * getRate() * getRate();
	}
	
	/// <summary>
	/// 透明演出を行う
	/// </summary>
	protected void updateClearDirection() {
		// Unlike slide and scale, the fade falls back to this transform rather than searching
		// children.
		if (m_baseObjTrans == null) {
			m_baseObjTrans = this.transform;
		}

		if (!m_canvasGroup) {
			m_canvasGroup = m_baseObjTrans.GetComponent<CanvasGroup>();
			if (m_canvasGroup == null) {
				m_canvasGroup = m_baseObjTrans.gameObject.AddComponent<CanvasGroup>();
			}
		}

		// Opening fades alpha from 0 to 1, closing from 1 to 0.
		float rate = 1.0f - getRate();
		m_canvasGroup.alpha = rate;

		searchClearList();
	}

	/// <summary>
	/// 0.0f 〜 1.0f に変化する値を返す。
	/// </summary>
	protected float getRate() {

		// ReSet系は最終地点が違うので、値を逆転させてる
		return (m_state == eDirectionState.InDirection || m_state == eDirectionState.InReset)? m_timer / m_directionTime_sec : 1.0f - m_timer / m_directionTime_sec;
	}

	/// <summary>
	/// 透明化させるマテリアルを探す。
	/// </summary>
	protected void searchClearList() {
	}

	public void setModelList(GameObject obj) {
	}
	
	/// <summary>
	/// スライドやスケールの起点となる場合のオブジェクトを保持させる。
	/// 設定されている場合は保持させない
	/// </summary>
	protected bool searchBaseObjTrans() {
		// The search runs only while the field is empty; the first match is kept for every later
		// call.
		if( m_baseObjTrans == null ){
			// 該当するオブジェクトを取得
			foreach (Transform childTrans in transform) {
				
				if (!childTrans.gameObject.activeSelf) {
					continue;
				}
				if (childTrans.name == "PanelMask") {
					continue;
				}
				if (childTrans.name.Contains("Dummy")) {
					continue;
				}
				
				m_baseObjTrans = childTrans;
				break;
			}
		}
		return m_baseObjTrans != null;
	}

	/// <summary>
	/// アニメーションのセットアップ
	/// </summary>
	protected void setAnimation(bool isInDirection){
		if (getAnimator() == false) {
			return;
		}
		m_animator.SetBool(isInDirection? m_inAnimKey : m_outAnimKey, true);
		m_animationHash = m_animator.GetCurrentAnimatorStateInfo (0).shortNameHash;
	}

	/// <summary>
	/// アニメーションが終了しているかどうか
	/// </summary>
	protected bool getFinishAnim() {
		// Without an Animator the clip counts as finished, so the animation case ends after the
		// normal duration.
		if (getAnimator() == false) {
			return true;
		}
		// Checks layer 0 only; normalizedTime reaches 1 at the end of one pass of the current
		// state.
		return (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);
	}

	/// <summary>
	/// Animatorの取得
	/// </summary>
	protected bool getAnimator() {
		// animatorがNullなら取得する
		if (m_animator == null) {
			m_animator = GetComponent<Animator>();
		}
		return (m_animator != null);
	}

	/// <summary>
	/// スライドLeft演出を行う
	/// </summary>
	protected void updateLeftSlideDirection() {
		
		if( searchBaseObjTrans () == false ){
			return;
		}
		
		Vector3 pos = m_baseObjTrans.localPosition;
		pos.x = calculateLeftSlidePosition ();
		m_baseObjTrans.localPosition = pos;
		
		if( m_interlockObjTranses == null ){
			return;
		}
		
		for( int i = 0; i < m_interlockObjTranses.Length; ++i ){
			if( m_interlockObjTranses[i] == null ){
				continue;
			}
			
			pos = m_interlockObjTranses[i].localPosition;
			pos.x = calculateLeftSlidePosition ();
			m_interlockObjTranses[i].localPosition = pos;
		}
	}
	
	/// <summary>
	/// スライドLeft演出を行う
	/// </summary>
	private float calculateLeftSlidePosition() {
		// getRate2 is 1 minus getRate, so an opening panel moves from -m_SlideDistance to 0 and a
		// closing one from 0 to -m_SlideDistance; halfway through opening, -250 + 250 · 0.25 =
		// -187.5.
		return -m_SlideDistance + m_SlideDistance * getRate2() * getRate2();
	}
	
	/// <summary>
	/// 0.0f 〜 1.0f に変化する値を返す。
	/// </summary>
	protected float getRate2() {
		
		// ReSet系は最終地点が違うので、値を逆転させてる
		return (m_state == eDirectionState.InDirection || m_state == eDirectionState.InReset)? 1.0f - m_timer / m_directionTime_sec : m_timer / m_directionTime_sec;
	}
}
}
