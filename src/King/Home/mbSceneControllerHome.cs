/*
 * Loads the Home screen's UI prefabs onto two canvases, then runs one of three paths each time the
 * scene executes: the prologue talk, the interactive home menu, or the report shown after
 * returning from a battle. In the menu, m_Phase picks which phase coroutine runs next. Each phase
 * polls button flags on its UI component every frame, then sets m_Phase (or m_isExecFinish) and
 * returns. The static s_BattleData carries the entered parties across scene loads: ExecCombat
 * fills it before switching to "Battle", and a non-null value on the next Exec selects the result
 * path. There, CreateResultText applies money, territory, experience, facility and tax changes
 * before the report text is shown.
 */
namespace King.Home
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;
	using TallaVio.AUSM;
	using TallaVio.AUSTIN.AssetBundle;
	using TallaVio.AUSTIN.Development;
	using King.Common;
	using King.Battle;


	/// <summary>
	/// Scene controller that overrides the base Load and Exec coroutines; Exec relies on the UI
	/// fields that Load fills in.
	/// </summary>
	public class mbSceneControllerHome : mbSceneController
	{
		/// <summary>
		/// Parent for every panel and dialog that Load creates, and for the talk panel made in
		/// playOpenBossCastle.
		/// </summary>
		public Canvas m_UICanvas;
		/// <summary>
		/// Separate canvas that holds the top screen background and, during the boss castle talk,
		/// the result panel's background.
		/// </summary>
		public Canvas m_UIBGCanvas;


		mbUIHomeTop	m_UIHomeTop;
		mbUIHomeUnitList m_UIHomeUnitList;
		mbUIHomeWorld m_UIHomeWorld;
		mbUIHomeResult	m_UIHomeResult;
		mbUIHomeAudition m_UIHomeAudition;
		mbUIHomeFacility m_UIHomeFacility;
		mbUICommonMiniNavi m_UICommonMiniNavi;
		mbUIHomeOption	m_UIHomeOption;


		/// <summary>
		/// One list item per possible owned unit, so item index i shows the unit at position i of
		/// GetUnitList(false); the party thumbnails below are indexed by party slot in the same
		/// way.
		/// </summary>
		mbUIHomeUnitListItem[]	m_UIHomeUnitListItem = new mbUIHomeUnitListItem[cPlayer.UNIT_LIST_MAX];
		mbUIHomeUnitListItem[]	m_PartyMemberThumb = new mbUIHomeUnitListItem[cUnitParty.MEMBER_MAX];
		mbUICommonConfirmDlg m_UICommonConfirmDlg;
		mbUICommonScrollTextDlg m_UICommonScrollTextDlg;
		/// <summary>
		/// Set only by ExecCombat when a battle is confirmed; the phase loop in Exec checks it at
		/// the top of each pass and exits.
		/// </summary>
		private bool m_isExecFinish = false;

		/// <summary>
		/// Selects the phase coroutine for the next pass of the Exec loop; ExecTop sets it from the
		/// pressed button and the other phases set it back to Top or to another phase before
		/// returning.
		/// </summary>
		private eHomePhase	m_Phase;
		/// <summary>
		/// Price of one reward, looked up from REWARD_MONEY by the stage difficulty at the start of
		/// ExecUnit and ExecParty.
		/// </summary>
		private int			m_RewardMoney;
		/// <summary>
		/// Exec and ExecTop set it to true, and SetupListItem clears it. ExecParty passes its
		/// negation as isAnim, so the list shown when Party is reached straight from Top is built
		/// without animation. Entering from the unit list builds it with animation, because
		/// ExecUnit's SetupListItem call has already cleared the flag.
		/// </summary>
		private bool      m_isFirstDirectionPT = false; // 一番最初のパーティタブはディレクションをかける
		/// <summary>
		/// Static so it survives the scene reload into "Battle" and back; null means the Home scene
		/// was not entered from a battle.
		/// </summary>
		private static cBattleData	s_BattleData = null; //!< 入場パーティ情報（外部からセット）

		/// <summary>
		/// Indexed by StageDiff, so only difficulties 0 to 3 have a price; for example, StageDiff 2
		/// makes each reward cost 6000.
		/// </summary>
		private static readonly int[] REWARD_MONEY = new int[] { 0, 3000, 6000, 10000, };
		
		///<summary>
		///!< 	Update
		///</summary>
		void Update()
		{
		}


		/// <summary>
		/// Static access to the battle data shared between scenes; Exec reads it to choose between
		/// the menu path and the result path.
		/// </summary>
		public static cBattleData BattleData {
			set { s_BattleData = value; }
			get { return s_BattleData; }
		}

		///<summary>
		///!< 	InitializeBattleData
		///</summary>
		public void InitializeBattleData()
		{
			// Clearing it makes the next Home load take the menu path instead of showing results
			// again.
			s_BattleData = null;
		}


		///<summary>
		///!< 	Load
		///</summary>
		public override IEnumerator Load()
		{
			// The save call before loading persists the current player data before any UI is
			// built.
			mbParamManager pm = GameManager.ParamManager;

			// アセットバンドルを読み込む
			pm.SaveData.Save();
			cAssetBundleManager abm = GameManager.Austin.assetBundleManager;

			// Both directory loads are requested before either is awaited; the coroutine then
			// waits on ab and on ab2 in turn.
			cAssetBundle ab = abm.loadDirectory("PrefabAssets/Home/", new string[] {
				"UIHomeTop", "UIHomeUnitList",
				"UIHomeUnitListItem", "UIHomePartyThumb",
				"UIHomeWorld", "UIHomeResult", "UIHomeAudition", "UIHomeFacility",
				"UIHomeOption"
			});

			cAssetBundle ab2 = abm.loadDirectory("PrefabAssets/Common/", new string[] {
				"UICommonConfirmDlg",
				"UICommonScrollTextDlg",
				"UICommonMiniNavi",
			});

			// Every getObjectFromName call below needs both bundles finished, so nothing is
			// instantiated until both yields return.
			yield return ab;
			yield return ab2;

			// UI_Top
			GameObject obj = Instantiate(ab.getObjectFromName("UIHomeTop")) as GameObject;
			// Each panel is parented to the UI canvas and then has its local position and scale
			// reset, so it sits at the canvas origin at unit scale. Each panel starts hidden until
			// its phase shows it.
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UIHomeTop = obj.GetComponent<mbUIHomeTop>();
			m_UIHomeTop.gameObject.SetActive(false);
			// The top screen background is moved out of the top panel onto the background canvas
			// and hidden; Exec turns it on through EnableBG.
			m_UIHomeTop.m_BGObj.transform.SetParent(m_UIBGCanvas.transform);
			m_UIHomeTop.m_BGObj.SetActive(false);

			// リスト UI_Unit
			obj = Instantiate(ab.getObjectFromName("UIHomeUnitList")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UIHomeUnitList = obj.GetComponent<mbUIHomeUnitList>();
			m_UIHomeUnitList.gameObject.SetActive(false);

			// リストの要素
			for( int i = 0 ; i < m_UIHomeUnitListItem.Length ; i++ ){
				// List items are created without a parent here and passed to the unit list through
				// SetListItems.
				obj = Instantiate( ab.getObjectFromName("UIHomeUnitListItem") ) as GameObject;
				m_UIHomeUnitListItem[i] = obj.GetComponent<mbUIHomeUnitListItem>();
			}
			// The unit list receives the same array this controller keeps, so both sides work on
			// the same item objects.
			m_UIHomeUnitList.SetListItems( m_UIHomeUnitListItem );


			// パーティのサムネイル（要素）
			for( int i = 0 ; i < m_PartyMemberThumb.Length ; i++ ){
				// Thumbnails come from a different prefab but carry the same mbUIHomeUnitListItem
				// component, so they share the button flags read by the Press...PTIndex
				// properties.
				obj = Instantiate( ab.getObjectFromName("UIHomePartyThumb") ) as GameObject;
				m_PartyMemberThumb[i] = obj.GetComponent<mbUIHomeUnitListItem>();
			}
			m_UIHomeUnitList.SetPartyThumbItems( m_PartyMemberThumb );
			
			
			// ユニットパネル（ダミー）
			obj = Instantiate( ab.getObjectFromName("UIHomeUnitListItem") ) as GameObject;
			// One more list item is used as the unit detail popup that ExecPopUp animates; it
			// starts hidden.
			m_UIHomeUnitList.SetUnitPopUp( obj.GetComponent<mbUIHomeUnitListItem>() );
			m_UIHomeUnitList.m_UnitPopUp.SetActive( false );
			
			// ワールド
			obj = Instantiate(ab.getObjectFromName("UIHomeWorld")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UIHomeWorld = obj.GetComponent<mbUIHomeWorld>();
			m_UIHomeWorld.gameObject.SetActive(false);

			// リザルト
			obj = Instantiate(ab.getObjectFromName("UIHomeResult")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UIHomeResult = obj.GetComponent<mbUIHomeResult>();
			m_UIHomeResult.gameObject.SetActive(false);


			// UI_Audition
			obj = Instantiate(ab.getObjectFromName("UIHomeAudition")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UIHomeAudition = obj.GetComponent<mbUIHomeAudition>();
			m_UIHomeAudition.gameObject.SetActive(false);


			// UI_Facility
			obj = Instantiate(ab.getObjectFromName("UIHomeFacility")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UIHomeFacility = obj.GetComponent<mbUIHomeFacility>();
			m_UIHomeFacility.gameObject.SetActive(false);

			// ヘルプ用吹き出し
			obj = Instantiate(ab2.getObjectFromName("UICommonMiniNavi")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UICommonMiniNavi = obj.GetComponent<mbUICommonMiniNavi>();
			m_UICommonMiniNavi.gameObject.SetActive(false);

			// オプション
			obj = Instantiate(ab.getObjectFromName("UIHomeOption")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UIHomeOption = obj.GetComponent<mbUIHomeOption>();
			m_UIHomeOption.gameObject.SetActive(false);


			// 共通ダイアログ
			obj = Instantiate(ab2.getObjectFromName("UICommonConfirmDlg")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UICommonConfirmDlg = obj.GetComponent<mbUICommonConfirmDlg>();
			m_UICommonConfirmDlg.gameObject.SetActive(false);

			// Scroll text dialog used for the one-time help texts and the equipment price lists in
			// ExecCity.
			obj = Instantiate(ab2.getObjectFromName("UICommonScrollTextDlg")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_UICommonScrollTextDlg = obj.GetComponent<mbUICommonScrollTextDlg>();
			m_UICommonScrollTextDlg.gameObject.SetActive(false);
			
			// パーティのメンバー数だけユニットを作成
			GameManager.ParamManager.Player.CreateUnitParty();
		}
		
		
		///<summary>
		///!< 実処理
		///</summary>
		public override IEnumerator Exec()
		{
			// Exec resets both flags on every call, so each entry into the scene starts the menu
			// loop from a clean state.
			mbParamManager pm = GameManager.ParamManager;
			m_isExecFinish = false;
			m_isFirstDirectionPT = true;
			
			// 最初のプロローグだったら
			if( !pm.Player.IsShow_FirstPrologue || !pm.Player.IsShow_Prologue){
				// プロローグ表示
				string key = (!pm.Player.IsShow_FirstPrologue) ? "PrologueTalk_01_" : "PrologueTalk_02_";
				// The first prologue plays when IsShow_FirstPrologue is false; otherwise the
				// second plays, which happens only when IsShow_Prologue alone is false.
				m_UIHomeResult.SetTextList(cBattleTalkMan.getTalk(key));
				m_UIHomeResult.gameObject.SetActive(true);

				// Starts the character's entry animation while the panel is still covered, before
				// the fade that reveals it.
				m_UIHomeResult.m_Chara.GetComponent<mbUICommonDirection>().startDirection(true, false, true);

				// The result panel runs its talk text between the two fades; it is hidden only
				// after the closing fade.
				yield return FadeOut();
				yield return m_UIHomeResult.Exec();
				
				yield return FadeIn();
				
				// UIを開放し、次のシーンへ
				m_UIHomeResult.gameObject.SetActive(false);
				// フラグを立てる
				
				if(!pm.Player.IsShow_FirstPrologue){
					// After the first prologue, both flags are set, so the second prologue is not
					// played in the same run. After the second, only IsShow_Prologue is set. Both
					// branches save at once.
					pm.Player.IsShow_FirstPrologue = true;
					pm.Player.IsShow_Prologue = true;
					pm.SaveData.Save();
				} else {
					pm.Player.IsShow_Prologue = true;
					pm.SaveData.Save();
				}
				// Reloads Home, so the next Exec finds both flags set and takes one of the other
				// two paths.
				SetNextScene("Home");
			} else if(BattleData == null){// 戦闘データがnullだったら（＝バトルから戻ってきたのではなかったら
				// HOMETop表示
				m_UIHomeTop.UpdateMoneyText( GameManager.ParamManager.Player.Money );
				// Money and unit count are filled in before the top panel, help balloon and
				// background are shown, so the first visible frame already has current values.
				m_UIHomeTop.UpdateUnitCountText( GameManager.ParamManager.Player.GetUnitList(false).Count, cPlayer.UNIT_LIST_MAX );
				m_UIHomeTop.gameObject.SetActive( true );
				m_UICommonMiniNavi.gameObject.SetActive(true);
				m_UIHomeTop.EnableBG();

				yield return FadeOut();

				// Each pass runs one phase coroutine to completion and then waits a frame;
				// m_isExecFinish, set by ExecCombat, is the only exit.
				while(true){
					if( m_isExecFinish ){
						
						break;
					}
					switch(m_Phase){
						case eHomePhase.Top:		yield return ExecTop();			break;
						case eHomePhase.UnitList:	yield return ExecUnit();		break;
						case eHomePhase.Audition:	yield return ExecAudition();	break;
						case eHomePhase.Party:		yield return ExecParty();		break;
						case eHomePhase.Combat:		yield return ExecCombat();		break;
						case eHomePhase.City:		yield return ExecCity();		break;
						case eHomePhase.Option:		yield return ExecOption();		break;
					}
					// Clears the last phase button press, so ExecTop's polling loop does not reuse
					// it on the next pass.
					m_UIHomeTop.PressPhaseBtn = eHomePhase.Max;
					yield return null;
				}
				
				// Covers the screen after the loop ends, before the scene switches to the battle
				// set in ExecCombat.
				yield return FadeIn();

			} else {
				// リザルト表示
				// バトルから戻ってきた
				bool is_clear = false;
				// The run counts as cleared when any winning entry's battle point is the
				// BossCastle type; losing entries are not looked up.
				for(int i = 0; i < cBattleData.ENTRY_MAX; ++i){
					if(s_BattleData.m_isWin[i]){
						cBattlePoint point = pm.GetBattlePoint( s_BattleData.BattlePointID(i) );
						if( point.BattlePointType == eBattlePointType.BossCastle ){
							// ボスを倒したらクリア
							is_clear = true;
						}
					}
				}
				// SEなり続けてたら、BGMが小さくなるので、待つ
				while( cJingle.isPlaying ) {
					yield return null;
				}
				// The Throne music starts only after any jingle has finished, as the existing
				// comment explains.
				cBgm.Play( eBgmId.Throne , 0.5f );

				// CreateResultText reads s_BattleData, so it has to run before
				// InitializeBattleData clears it in either branch below.
				List<string> result_text = CreateResultText( is_clear );
				
				if( is_clear ){
					// On a clear, the battle data is cleared, the next difficulty is opened, and
					// the clear count in the records goes up by one.
					InitializeBattleData();
					pm.Player.OpenNextDiff();
					// クリア戦績
					pm.Record.SetRecord( eRecord.TotalClearCount, pm.Record.GetRecord( eRecord.TotalClearCount ) + 1 );

					// Both turn records are given the current turn.
					pm.Record.SetRecord( eRecord.ClearTurnMin, pm.Player.Turn );
					pm.Record.SetRecord( eRecord.ClearTurnMax, pm.Player.Turn );
					// Records are written with SaveRecord before SaveData.Reset wipes the run's
					// save data.
					pm.SaveData.SaveRecord();
					pm.SaveData.Reset();	// セーブデータをリセット
				} else {
					// Without a clear, the game continues: new audition units are made, the turn
					// advances, and the result is saved.
					InitializeBattleData();
					pm.Player.CreateAuditionUnits();
					pm.Player.AddTurn();
					pm.SaveData.Save();
				}

				// The report lines built by CreateResultText play on the same result panel used
				// for the prologue.
				m_UIHomeResult.SetTextList( result_text.ToArray() );
				m_UIHomeResult.gameObject.SetActive(true);

				m_UIHomeResult.m_Chara.GetComponent<mbUICommonDirection>().startDirection(true, false, true);

				yield return FadeOut();
				yield return m_UIHomeResult.Exec();
				yield return FadeIn();
				m_UIHomeResult.gameObject.SetActive(false);

				// ボスキャッスルを開いてたら
				if ( pm.IsOpenBossCastle && !cBattleTalkMan.isTalked("BattleTalk_03_")){
					// ボスキャスル開いた会話
					
					if( m_UIHomeResult.m_Bg != null){
						// While the boss castle talk runs, the result background is moved to the
						// background canvas as its last child.
						m_UIHomeResult.m_Bg.transform.SetParent(m_UIBGCanvas.transform);
						m_UIHomeResult.m_Bg.transform.SetAsLastSibling();
					}
					
					// Runs the boss castle talk at most once, because the isTalked check above is
					// followed by setTalked below.
					yield return playOpenBossCastle("BattleTalk_03_");

					// Marks the talk as seen, so later results skip this block even while the boss
					// castle stays open.
					cBattleTalkMan.setTalked("BattleTalk_03_");
					
					if( m_UIHomeResult.m_Bg != null){
						// Puts the background back under the result panel as its first child,
						// where it was before the talk.
						m_UIHomeResult.m_Bg.transform.SetParent(m_UIHomeResult.transform);
						m_UIHomeResult.m_Bg.transform.SetAsFirstSibling();
					}
				}

				// A clear goes to the ending; otherwise Home reloads and, with the battle data now
				// null, shows the menu.
				if(is_clear){
					SetNextScene("Ending");
				} else {
					SetNextScene("Home");
				}
			}
		}
		

		/// <summary>
		/// Top menu phase: refreshes the counters, shows the buttons and waits until a phase button
		/// is pressed.
		/// </summary>
		private IEnumerator ExecTop()
		{
			m_UIHomeTop.UpdateMoneyText( GameManager.ParamManager.Player.Money );
			m_UIHomeTop.UpdateUnitCountText( GameManager.ParamManager.Player.GetUnitList(false).Count, cPlayer.UNIT_LIST_MAX );
			m_UIHomeTop.ShowTopBtnList( true );
			m_isFirstDirectionPT = true;
			
			// Each help text is shown only once: the tutorial flag is set and saved before the
			// dialog opens. ExecUnit, ExecAudition, ExecParty and ExecCity follow the same
			// pattern.
			if( !GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstTop] ){
				GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstTop] = true;
				GameManager.ParamManager.SaveData.Save();
				yield return m_UICommonScrollTextDlg.Exec( GameManager.ParamManager.GetLocalizeText( "HomeHelp_Top" ) );
			}

			// The tips loop runs as its own coroutine and keeps going until is_Finish is set as
			// this phase ends.
			StartCoroutine( m_UICommonMiniNavi.ExecTipsLoop( eNaviMode.Top ) );
			
			while(true){
				//　復活時名声不足ダイアログ
				if(!string.IsNullOrEmpty(m_UIHomeTop.RewardMessage)){
					// A pending reward message from the top panel is shown as an OK-only dialog
					// and then cleared, so it appears once.
					yield return m_UICommonConfirmDlg.Exec(false, m_UIHomeTop.RewardMessage);
					m_UIHomeTop.clearRewardMessage();
				}
				
				// eHomePhase.Max means no button was pressed; any other value becomes the next
				// phase.
				if( m_UIHomeTop.PressPhaseBtn != eHomePhase.Max ){
					m_Phase = m_UIHomeTop.PressPhaseBtn;
					break;
				}
				yield return null;
			}

			// Stops the tips loop and hides the top buttons before the next phase coroutine
			// starts.
			m_UICommonMiniNavi.is_Finish = true;
			m_UIHomeTop.ShowTopBtnList( false );
		}

		/// <summary>
		/// Clears the button state on every list item, every party thumbnail and the list panel
		/// itself; phases call it after a rebuild and when they exit.
		/// </summary>
		private void ResetButton()
		{
			for( int i = 0 ; i < m_UIHomeUnitListItem.Length ; i++ ){
				m_UIHomeUnitListItem[i].ResetButton();
			}
			for( int i = 0 ; i < m_PartyMemberThumb.Length ; i++ ){
				m_PartyMemberThumb[i].ResetButton();
			}
			m_UIHomeUnitList.ResetButton();
		}

		/// <summary>
		/// Reading this property has a side effect. It returns the lowest index whose remove flag
		/// is set, clears only that flag, and returns -1 when none is set. That is why each phase
		/// reads it once per frame into a local.
		/// </summary>
		private int PressRemoveIndex
		{
			get{
				for( int i = 0 ; i < m_UIHomeUnitListItem.Length ; i++ ){
					if( m_UIHomeUnitListItem[i].isPressRemoveBtn ){
						m_UIHomeUnitListItem[i].isPressRemoveBtn = false;
						return i;
					}
				}
				return -1;
			}
		}
		/// <summary>
		/// Same read-and-clear rule as PressRemoveIndex, for the revival button.
		/// </summary>
		private int PressRevivalIndex
		{
			get{
				for( int i = 0 ; i < m_UIHomeUnitListItem.Length ; i++ ){
					if( m_UIHomeUnitListItem[i].isPressRevivalBtn ){
						m_UIHomeUnitListItem[i].isPressRevivalBtn = false;
						return i;
					}
				}
				return -1;
			}
		}
		/// <summary>
		/// Same read-and-clear rule as PressRemoveIndex, for the reward button.
		/// </summary>
		private int PressRewardIndex
		{
			get{
				for( int i = 0 ; i < m_UIHomeUnitListItem.Length ; i++ ){
					if( m_UIHomeUnitListItem[i].isPressRewardBtn ){
						m_UIHomeUnitListItem[i].isPressRewardBtn = false;
						return i;
					}
				}
				return -1;
			}
		}


		/// <summary>
		/// Rebuilds the unit list from GetUnitList(false). With 5 units, items 0 to 4 are shown and
		/// filled in order, and every later item is hidden.
		/// </summary>
		private void SetupListItem(bool active_info, bool party_phase = false, bool isAnim = false)
		{
			List<cUnit> units = GameManager.ParamManager.Player.GetUnitList(false);
			m_UIHomeUnitList.UpdateUnitCountText( units.Count, cPlayer.UNIT_LIST_MAX );
			m_UIHomeUnitList.UpdatePartyJobIcon();
			for( int i = 0 ; i < units.Count ; i++ ){
				m_UIHomeUnitListItem[i].gameObject.SetActive( true );
				m_UIHomeUnitListItem[i].SetActiveInfo(active_info, isAnim);
				m_UIHomeUnitListItem[i].SetUnit( units[i], party_phase );
				// Reward is enabled only when the player's RewardCount is above zero and this unit
				// has not yet been rewarded.
				m_UIHomeUnitListItem[i].SetRewardInteractable( GameManager.ParamManager.Player.RewardCount > 0 && !units[i].isReward ); // カウンタが0か、報酬済みの仲間ならボタン押せない
			}
			// Items past the unit count are hidden, so their stale units are not shown.
			for( int i = units.Count ; i < m_UIHomeUnitListItem.Length ; i++ ){
				m_UIHomeUnitListItem[i].gameObject.SetActive( false );
			}
			// Consumes the first-display flag after the first rebuild; see the field for how
			// ExecParty uses it.
			if(m_isFirstDirectionPT){
				m_isFirstDirectionPT = false;
			}
		}

		/// <summary>
		/// Unit list phase: handles dismiss, revival and reward per unit, and leaves for Top or
		/// Party.
		/// </summary>
		private IEnumerator ExecUnit()
		{
			// The reward price is fixed on entry to the phase, from the current stage difficulty.
			m_RewardMoney = REWARD_MONEY[GameManager.ParamManager.Player.StageDiff];
			m_UIHomeUnitList.UpdateMoneyText( GameManager.ParamManager.Player.Money );
			m_UIHomeUnitList.SetPhase( eHomePhase.UnitList );
			
			// Shows unit info with animation; the party argument is false because this is the
			// plain list.
			SetupListItem( true , false ,true);
			m_UIHomeUnitList.gameObject.SetActive( true );
			
			// ヘルプ
			if( !GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstUnitList] ){
				GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstUnitList] = true;
				GameManager.ParamManager.SaveData.Save();
				yield return m_UICommonScrollTextDlg.Exec( GameManager.ParamManager.GetLocalizeText( "HomeHelp_Hero" ) );
			}
			
			StartCoroutine( m_UICommonMiniNavi.ExecTipsLoop( eNaviMode.UnitList ) );
			
			while(true){
				// Escape acts like the back button, but not while the list's direction is running.
				if( Input.GetKeyDown( KeyCode.Escape ) && !m_UIHomeUnitList.Direction.isRunDirection() ) { // 移動中はreturnメニューを表示させないようにする;
					m_UIHomeUnitList.OnPressTop();// 戻るボタン相当
				}
				// All three press properties are read every frame, so each one clears its flag
				// even when a higher-priority press wins. At most one action runs per frame, in
				// the order remove, revival, reward, then the back and party buttons.
				int index_remove = PressRemoveIndex;
				int index_revival = PressRevivalIndex;
				int index_reward = PressRewardIndex;
				if( index_remove != -1 ){
					// 削除ボタン
					int lv = m_UIHomeUnitListItem[index_remove].Unit.Level;
					string name = m_UIHomeUnitListItem[index_remove].Unit.Name;

					string mes = string.Format( GetLocalizeText("HomeRemoveConfirmText") , name );
					yield return m_UICommonConfirmDlg.Exec( true , mes );
					
					if( m_UICommonConfirmDlg.isSelectYes ){
						mbParamManager pm = GameManager.ParamManager;
						// 削除リスト更新
						int order = m_UIHomeUnitListItem[index_remove].Unit.OrderIndex;
						if( order >= 0 ){
							for(int i = order+1 ; i < cUnitParty.MEMBER_MAX ; i++){
								if( pm.Player.GetUnitParty( m_UIHomeUnitListItem[index_remove].Unit.PartyIndex, false ).m_UnitList[i] != null ){
									pm.Player.GetUnitParty( m_UIHomeUnitListItem[index_remove].Unit.PartyIndex, false ).m_UnitList[i].OrderIndex = pm.Player.GetUnitParty( m_UIHomeUnitListItem[index_remove].Unit.PartyIndex, false ).m_UnitList[i].OrderIndex - 1;
								}
							}
						}
						// Removal comes after the renumbering, which still needs the unit's
						// PartyIndex.
						pm.Player.RemoveUnit( m_UIHomeUnitListItem[index_remove].Unit );
						mes = string.Format( GetLocalizeText("HomeRemoveResultText") , name );
						
						// 戦績
						pm.Record.SetRecord(eRecord.TotalRemoveUnitLvMax, lv);
						pm.Record.SetRecord(eRecord.TotalRemoveUnitCount, pm.Record.GetRecord(eRecord.TotalRemoveUnitCount) + 1);
						
						pm.SaveData.Save();
						cSe.PlayOneShot( eSeId.PUB_home_dismissal );
						yield return m_UICommonConfirmDlg.Exec( false, mes );
						// Rebuilds the list without the animation argument, so the remaining units
						// are shown without animation.
						SetupListItem( true );
					}
				} else if( index_revival != -1 ){
					// 復活ボタン
					string name = m_UIHomeUnitListItem[index_revival].Unit.Name;
					// Money is checked against the revival cost before the confirm dialog; when it
					// is short, an OK-only message with the cost is shown instead.
					int cost = m_UIHomeUnitListItem[index_revival].Unit.RevivalCost;
					if( GameManager.ParamManager.Player.Money >= cost ){
						string mes = string.Format( GetLocalizeText("HomeRevivalConfirmText") , name , cost );
						yield return m_UICommonConfirmDlg.Exec( true , mes );
						
						if( m_UICommonConfirmDlg.isSelectYes ){
							// Only a successful Revival plays the sounds, saves, and refreshes the
							// list and money.
							bool success = m_UIHomeUnitListItem[index_revival].Unit.Revival( true );
							if(success){
								cSe.PlayOneShot( eSeId.PUB_home_money );
								GameManager.ParamManager.SaveData.Save();
								mes = string.Format( GetLocalizeText("HomeRevivalResultText") , name );
								cSe.PlayOneShot( eSeId.PUB_home_rebirth );
								yield return m_UICommonConfirmDlg.Exec( false, mes );
								SetupListItem( true );
								m_UIHomeUnitList.UpdateMoneyText( GameManager.ParamManager.Player.Money );
							}
						}
					}else{
						string mes = string.Format( GetLocalizeText("HomeRevivalConfirmText2") , name , cost );
						yield return m_UICommonConfirmDlg.Exec( false , mes );
					}
				} else if( index_reward != -1 ){
					// 報酬ボタン
					if(GameManager.ParamManager.Player.Money >= m_RewardMoney){
						string mes = string.Format( GetLocalizeText("HomeRewardConfirmText") , m_UIHomeUnitListItem[index_reward].Unit.Name , m_RewardMoney );
						yield return m_UICommonConfirmDlg.Exec( true , mes );
						
						if( m_UICommonConfirmDlg.isSelectYes ){
							// The reward price is paid by the player and added to the unit's
							// money.
							GameManager.ParamManager.Player.GiveReward(m_RewardMoney);
							m_UIHomeUnitListItem[index_reward].Unit.AddMoney(m_RewardMoney);
							m_UIHomeUnitListItem[index_reward].SetDisplayMoney(-1);
							m_UIHomeUnitList.UpdateMoneyText( GameManager.ParamManager.Player.Money );
							// The hidden top panel's counters are also updated here.
							m_UIHomeTop.UpdateUnitCountText( GameManager.ParamManager.Player.GetUnitList(false).Count, cPlayer.UNIT_LIST_MAX );
							m_UIHomeTop.UpdateMoneyText( GameManager.ParamManager.Player.Money );

							GameManager.ParamManager.SaveData.Save();
							
							mes = string.Format( GetLocalizeText("HomeRewardResultText") , m_UIHomeUnitListItem[index_reward].Unit.Name , m_RewardMoney );
							yield return m_UICommonConfirmDlg.Exec( false, mes );
						}
					}else{
						string mes = string.Format( GetLocalizeText("HomeRewardWarningText") , m_UIHomeUnitListItem[index_reward].Unit.Name , m_RewardMoney );
						yield return m_UICommonConfirmDlg.Exec( false , mes );
					}
				} else {
					if( m_UIHomeUnitList.PressTopBtn ){
						// The back button plays exit animations on the background and the scroll
						// view, with the scroll view set to slide out.
						m_UIHomeUnitList.m_BgObj.GetComponent<mbUICommonDirection>().startDirection(false, true, true);
						
						mbUICommonDirection scr = m_UIHomeUnitList.m_ScrollViewRoot.GetComponent<mbUICommonDirection>();
						scr.setDirectionParam( mbUICommonDirection.eDirectionType.スライド,  mbUICommonDirection.eDirectionType.スライド , -1);
						scr.startDirection( false, true, true );
						// One frame passes before the first isRunDirection check, as with every
						// direction wait in this file; the phase ends only when the scroll view
						// animation stops.
						yield return null;
						while( scr.isRunDirection() ){
							yield return null;
						}
						// Only the back path hides the list panel; the party button below keeps it
						// active, because ExecParty reuses the same panel.
						m_UIHomeUnitList.gameObject.SetActive( false );
						m_Phase = eHomePhase.Top;
						break;
					} else if( m_UIHomeUnitList.PressPartyBtn ){
						// Switches to Party without an exit animation.
						m_Phase = eHomePhase.Party;
						break;
					}
				}
				yield return null;
			}
			// Stops the tips loop and clears the button state, so the next phase starts with no
			// pending presses.
			m_UICommonMiniNavi.is_Finish = true;
			ResetButton();
		}

		/// <summary>
		/// Audition phase: fills the audition panel from GetUnitList(true) and the remaining unit
		/// count, plays its entry animation, and hands control to the panel.
		/// </summary>
		private IEnumerator ExecAudition()
		{
			cPlayer	player = GameManager.ParamManager.Player;
			List<cUnit> unit_list = player.GetUnitList(true);
			m_UIHomeAudition.SetUp(unit_list.ToArray(), player.GetUnitRemainCount() );
			m_UIHomeAudition.gameObject.SetActive( true );
			
			mbUICommonDirection scr = m_UIHomeAudition.GetComponent<mbUICommonDirection>();
			scr.startDirection(true, false, true);
			yield return null;
			while( scr.isRunDirection() ){
				yield return null;
			}
			// ヘルプ
			if( !GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstAudition] ){
				GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstAudition] = true;
				GameManager.ParamManager.SaveData.Save();
				yield return m_UICommonScrollTextDlg.Exec( GameManager.ParamManager.GetLocalizeText( "HomeHelp_Audition" ) );
			}
			
			StartCoroutine( m_UICommonMiniNavi.ExecTipsLoop( eNaviMode.Audition ) );
			
			
			// The panel runs the whole audition with the shared confirm dialog; this phase only
			// resumes once it has finished.
			yield return m_UIHomeAudition.ExecAudition( m_UICommonConfirmDlg );

			m_UICommonMiniNavi.is_Finish = true;
			// The audition always returns to Top when it ends.
			m_Phase = eHomePhase.Top;
			m_UIHomeAudition.gameObject.SetActive( false );
		}

		/// <summary>
		/// Rebuilds the party thumbnails for the given party, updates the party cost text, and
		/// enables revive-all only while the party has a dead member. Empty slots are skipped.
		/// </summary>
		private void SetPartyThumb(cUnitParty current_party)
		{
			// パーティリストに選択されているパーティを渡して、一番最初のフォーカスを設定。
			m_UIHomeUnitList.SetUpThumb( current_party );
			// 再生成費用?もおなじタイミングで
			m_UIHomeUnitList.UpdatePartyMoneyText();
			
			// Any dead member enables the revive-all button.
			bool any_dead = false;
			for( int i = 0 ; i < current_party.m_UnitList.Length ; i++ ){
				if( current_party.m_UnitList[i] == null){ continue; }
				if( current_party.m_UnitList[i].isDead ){
					any_dead = true;
					break;
				}
			}
			// With no dead member, the button stays disabled, so the revive-all branch in
			// ExecParty is not reached from it.
			m_UIHomeUnitList.m_AllRevivalBtn.interactable = any_dead;
		}

		/// <summary>
		/// Read-and-clear like PressRemoveIndex, but only thumbnails that hold a unit count. A
		/// press on an empty slot is not reported and its flag is left as it is.
		/// </summary>
		private int PressMemberIndex
		{
			get{
				for( int i = 0 ; i < m_PartyMemberThumb.Length ; i++ ){
					if( m_PartyMemberThumb[i].isPressThumbBtn && m_PartyMemberThumb[i].Unit != null ){
						m_PartyMemberThumb[i].isPressThumbBtn = false;
						return i;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Reports a list press only for units in no party (PartyIndex -1), because only those can
		/// be added. Presses on units that already belong to a party are not reported.
		/// </summary>
		private int PressListThumbIndex
		{
			get{
				for( int i = 0 ; i < m_UIHomeUnitListItem.Length ; i++ ){
					if( m_UIHomeUnitListItem[i].isPressThumbBtn && m_UIHomeUnitListItem[i].Unit.PartyIndex == -1 ){
						m_UIHomeUnitListItem[i].isPressThumbBtn = false;
						return i;
					}
				}
				return -1;
			}
		}
		
		/// <summary>
		/// Long-press version of PressMemberIndex; ExecParty uses it to open the unit popup.
		/// </summary>
		private int LongPressMemberIndex
		{
			get{
				for( int i = 0 ; i < m_PartyMemberThumb.Length ; i++ ){
					if( m_PartyMemberThumb[i].isLongPressThumbBtn && m_PartyMemberThumb[i].Unit != null ){
						m_PartyMemberThumb[i].isLongPressThumbBtn = false;
						return i;
					}
				}
				return -1;
			}
		}


		/// <summary>
		/// Revival press on a party thumbnail; same read-and-clear rule, ignoring empty slots.
		/// </summary>
		private int PressRevivalPTIndex
		{
			get{
				for( int i = 0 ; i < m_PartyMemberThumb.Length ; i++ ){
					if( m_PartyMemberThumb[i].isPressRevivalBtn && m_PartyMemberThumb[i].Unit != null ){
						m_PartyMemberThumb[i].isPressRevivalBtn = false;
						return i;
					}
				}
				return -1;
			}
		}
		
		/// <summary>
		/// Reward press on a party thumbnail; same read-and-clear rule, ignoring empty slots.
		/// </summary>
		private int PressRewardPTIndex
		{
			get{
				for( int i = 0 ; i < m_PartyMemberThumb.Length ; i++ ){
					if( m_PartyMemberThumb[i].isPressRewardBtn && m_PartyMemberThumb[i].Unit != null ){
						m_PartyMemberThumb[i].isPressRewardBtn = false;
						return i;
					}
				}
				return -1;
			}
		}


		/// <summary>
		/// Fills the popup for the unit, plays its entry animation, waits for the popup's back
		/// button, and then waits until the exit animation finishes.
		/// </summary>
		private IEnumerator ExecPopUp( cUnit unit )
		{
			m_UIHomeUnitList.UpdatePopUp( unit ); // ポップアップを更新
			mbUICommonDirection dir = m_UIHomeUnitList.m_UnitPopUp.GetComponent<mbUICommonDirection>();
			dir.startDirection(true, false, true);
			yield return null;
			while( dir.isRunDirection() ){
				yield return null;
			}
			
			// 戻るボタン押すまで待つ
			while( !m_UIHomeUnitList.PressPopBtn ){
				yield return null;
			}
			
			// The exit animation starts only after PressPopBtn is seen.
			dir.startDirection(false, true, true);
			yield return null;
			while( dir.isRunDirection() ){
				yield return null;
			}
		}


		/// <summary>
		/// Party phase: edits the current party from its thumbnails and the unit list, switches
		/// parties by tab, and handles revival, revive-all and rewards.
		/// </summary>
		private IEnumerator ExecParty()
		{
			m_RewardMoney = REWARD_MONEY[GameManager.ParamManager.Player.StageDiff];
			m_UIHomeUnitList.UpdateMoneyText( GameManager.ParamManager.Player.Money );
			m_UIHomeUnitList.SetPhase( eHomePhase.Party );

			// 現在選択されているパーティを渡してあげて、サムネイルにセット
			cUnitParty current_party = GameManager.ParamManager.Player.GetUnitParty( 0, true );
			SetPartyThumb( current_party );
			
			// Lists units without info in party mode. isAnim is the negation of the first-display
			// flag, explained on the field.
			SetupListItem( false, true , !m_isFirstDirectionPT );
			m_UIHomeUnitList.gameObject.SetActive( true );
			
			// ヘルプ
			if( !GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstParty] ){
				GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstParty] = true;
				GameManager.ParamManager.SaveData.Save();
				yield return m_UICommonScrollTextDlg.Exec( GameManager.ParamManager.GetLocalizeText( "HomeHelp_Party" ) );
			}
			
			StartCoroutine( m_UICommonMiniNavi.ExecTipsLoop( eNaviMode.Party ) );
			
			while(true){
				if( Input.GetKeyDown( KeyCode.Escape ) && !m_UIHomeUnitList.Direction.isRunDirection() ) { // 移動中はreturnメニューを表示させないようにする;
					m_UIHomeUnitList.OnPressTop();// 戻るボタン相当
				}
				// Every source is read each frame, so each flag is cleared even when not acted on.
				// The order is member removal, long press, adding from the list, tab, revival,
				// revive-all, reward, then the back and list buttons. A list press while
				// isPossibleJoin is false is cleared and dropped.
				int index_party_tab = m_UIHomeUnitList.PressPartyTabIdx;
				int index_member = PressMemberIndex;
				int index_longPress_member = LongPressMemberIndex;
				int index_list_thumb = PressListThumbIndex;
				int index_revival = PressRevivalPTIndex;
				int index_reward = PressRewardPTIndex;
				// パーティのメンバーを押したときの処理（外す。リスト更新）
				if( index_member != -1 ){
					// Tapping a member takes it out of the party; the thumbnails and the list are
					// rebuilt, and every button is reset.
					current_party.RemoveUnit( m_PartyMemberThumb[index_member].Unit );
					// サムネイル再生成
					SetPartyThumb( current_party );
					SetupListItem( false, true );
					ResetButton();
				}
				// メンバーのポップアップ
				else if( index_longPress_member != -1 )
				{
					// The popup runs inside the loop, so no other press is handled until it
					// closes.
					yield return ExecPopUp( m_PartyMemberThumb[index_longPress_member].Unit );
				}
				// 仲間を押したときの処理（現在のパーティに追加、リスト更新）
				else if( index_list_thumb != -1 && current_party.isPossibleJoin() ){
					// Adds a unit that is in no party, if the party can take another member, then
					// rebuilds as above.
					current_party.AddUnit( m_UIHomeUnitListItem[index_list_thumb].Unit );
					// サムネイル再生成
					SetPartyThumb( current_party );
					SetupListItem( false, true );
					ResetButton();
				}
				// 隊のタブを押したときの処理（セーブして隊の切り替え、リスト更新）						
				else if( index_party_tab != -1 ){
					// Saves the edits to the party being left before loading the tab's party.
					GameManager.ParamManager.SaveData.Save();
					current_party = GameManager.ParamManager.Player.GetUnitParty( index_party_tab , false );
					// サムネイル再生成
					SetPartyThumb( current_party );
					SetupListItem( false, true );
					ResetButton();
				}
				// 復活ボタンを押したとき
				else if( index_revival != -1 ){
					string name = m_PartyMemberThumb[index_revival].Unit.Name;
					int cost = m_PartyMemberThumb[index_revival].Unit.RevivalCost;
					// Same revival flow as in ExecUnit, but afterward it also rebuilds the
					// thumbnails, so the revive-all button state follows.
					if( GameManager.ParamManager.Player.Money >= cost ){
						string mes = string.Format( GetLocalizeText("HomeRevivalConfirmText") , name , cost );
						yield return m_UICommonConfirmDlg.Exec( true , mes );
						
						if( m_UICommonConfirmDlg.isSelectYes ){
							bool success = m_PartyMemberThumb[index_revival].Unit.Revival( true );
							if(success){
								cSe.PlayOneShot( eSeId.PUB_home_money );
								GameManager.ParamManager.SaveData.Save();
								mes = string.Format( GetLocalizeText("HomeRevivalResultText") , name );
								cSe.PlayOneShot( eSeId.PUB_home_rebirth );
								yield return m_UICommonConfirmDlg.Exec( false, mes );

								SetPartyThumb( current_party );
								SetupListItem( false, true );
								m_UIHomeUnitList.UpdateMoneyText( GameManager.ParamManager.Player.Money );
							}
						}
					}else{
						string mes = string.Format( GetLocalizeText("HomeRevivalConfirmText2") , name , cost );
						yield return m_UICommonConfirmDlg.Exec( false , mes );
					}
				}
				// 全体回復ボタンを押したとき
				else if( m_UIHomeUnitList.PressAllRevivalBtn ){
					// This flag is a plain property, so it is cleared here by hand.
					m_UIHomeUnitList.PressAllRevivalBtn = false;
					// The cost adds up the revival costs of the dead members only. For example,
					// dead members costing 300 and 500 give 800.
					int cost = 0;
					for( int i = 0 ; i < current_party.m_UnitList.Length ; i++ ){
						if( current_party.m_UnitList[i] == null){ continue; }
						if( !current_party.m_UnitList[i].isDead ){ continue; }
						cost += current_party.m_UnitList[i].RevivalCost;
					}
					if( GameManager.ParamManager.Player.Money >= cost ){
						string mes = string.Format( GetLocalizeText("HomeRevivalAllConfirmText") , cost );
						yield return m_UICommonConfirmDlg.Exec( true , mes );
						
						if( m_UICommonConfirmDlg.isSelectYes ){
							// Each dead member is revived with Revival(true); unlike single
							// revival, the per-unit result is not checked before the sound and
							// save.
							for( int i = 0 ; i < current_party.m_UnitList.Length ; i++ ){
								if( current_party.m_UnitList[i] == null){ continue; }
								if( !current_party.m_UnitList[i].isDead ){ continue; }
								current_party.m_UnitList[i].Revival( true );
							}
							cSe.PlayOneShot( eSeId.PUB_home_money );
							GameManager.ParamManager.SaveData.Save();
							mes = GetLocalizeText("HomeRevivalAllResultText");
							cSe.PlayOneShot( eSeId.PUB_home_rebirth );
							yield return m_UICommonConfirmDlg.Exec( false, mes );

							SetPartyThumb( current_party );
							SetupListItem( false, true );
							m_UIHomeUnitList.UpdateMoneyText( GameManager.ParamManager.Player.Money );
						}
					}else{
						string mes = string.Format( GetLocalizeText("HomeRevivalAllConfirmText2") , cost );
						yield return m_UICommonConfirmDlg.Exec( false , mes );
					}
				} 
				// 報酬ボタンを押したとき
				else if( index_reward != -1 ){
					// Same reward flow as in ExecUnit, using the price fixed on entry to this
					// phase.
					if(GameManager.ParamManager.Player.Money >= m_RewardMoney){
						string mes = string.Format( GetLocalizeText("HomeRewardConfirmText") , m_PartyMemberThumb[index_reward].Unit.Name , m_RewardMoney );
						yield return m_UICommonConfirmDlg.Exec( true , mes );
						
						if( m_UICommonConfirmDlg.isSelectYes ){
							GameManager.ParamManager.Player.GiveReward(m_RewardMoney);
							m_PartyMemberThumb[index_reward].Unit.AddMoney(m_RewardMoney);
							m_UIHomeUnitList.UpdateMoneyText( GameManager.ParamManager.Player.Money );
							m_UIHomeTop.UpdateUnitCountText( GameManager.ParamManager.Player.GetUnitList(false).Count, cPlayer.UNIT_LIST_MAX );
							m_UIHomeTop.UpdateMoneyText( GameManager.ParamManager.Player.Money );

							GameManager.ParamManager.SaveData.Save();
							
							mes = string.Format( GetLocalizeText("HomeRewardResultText") , m_PartyMemberThumb[index_reward].Unit.Name , m_RewardMoney );
							yield return m_UICommonConfirmDlg.Exec( false, mes );
						}
					}else{
						string mes = string.Format( GetLocalizeText("HomeRewardWarningText") , m_PartyMemberThumb[index_reward].Unit.Name , m_RewardMoney );
						yield return m_UICommonConfirmDlg.Exec( false , mes );
					}
				}
				// 戻るボタンを押したとき
				else {
					if( m_UIHomeUnitList.PressTopBtn ){
						// Saves the party before leaving.
						GameManager.ParamManager.SaveData.Save();
						m_UIHomeUnitList.m_BgObj.GetComponent<mbUICommonDirection>().startDirection(false, true, true);
						
						mbUICommonDirection scr = m_UIHomeUnitList.m_PartyRoot.GetComponent<mbUICommonDirection>();
						// The scroll view slides left while the party root plays its own exit; the
						// phase waits only on the party root's animation.
						m_UIHomeUnitList.m_ScrollViewRoot.GetComponent<mbUICommonDirection>().setDirectionParam( mbUICommonDirection.eDirectionType.スライド_左,  mbUICommonDirection.eDirectionType.スライド_左  , -1);
						
						m_UIHomeUnitList.m_ScrollViewRoot.GetComponent<mbUICommonDirection>().startDirection( false, true, true );
						scr.startDirection( false, true, true );
						yield return null;
						while( scr.isRunDirection() ){
							yield return null;
						}
						m_UIHomeUnitList.gameObject.SetActive( false );
						m_Phase = eHomePhase.Top;
						break;
					} 
					// リストを押したとき
					else if( m_UIHomeUnitList.PressUnitListBtn ){
						// Saves and moves to the unit list; the panel stays active for that phase.
						GameManager.ParamManager.SaveData.Save();
						m_Phase = eHomePhase.UnitList;
						break;
					}
				}
				yield return null;
			}
			m_UICommonMiniNavi.is_Finish = true;
			ResetButton();
		}

		/// <summary>
		/// 出撃ボタン操作時処理.
		/// </summary>
		private void SetCombatPointID()
		{
			// Matches each world party panel to a map point by selection number, then writes the
			// point's ID into the party's CombatPointID. Party panel i is party i. Panels with
			// SelectNum -1 are skipped. For example, if party 1 has SelectNum 2 and point 4 has
			// SelectNum 2, party 1 gets point 4's ID.
			for( int i = 0; i < m_UIHomeWorld.m_UIHomeWorldParty.Length; i++ ){
				int select_num = m_UIHomeWorld.m_UIHomeWorldParty[i].SelectNum;
				if(select_num == -1){ continue; }
				cUnitParty party = GameManager.ParamManager.Player.GetUnitParty( i, false );
				for( int j = 0; j < m_UIHomeWorld.m_UIHomeWorldPoint.Length; j++ ){
					if( m_UIHomeWorld.m_UIHomeWorldPoint[j].SelectNum == select_num ){
						// If several points share the number, the last match wins.
						party.CombatPointID = m_UIHomeWorld.m_UIHomeWorldPoint[j].m_PointID;
					}
				}
			}
		}

		private IEnumerator ExecCombat()
		{
			// The screen is covered before the world map takes over.
			yield return FadeIn();
			// 戦闘
			cUnitParty[] party_list = new cUnitParty[cUnitParty.PARTY_MAX];
			for( int i = 0; i < party_list.Length; i++ ){
				party_list[i] = GameManager.ParamManager.Player.GetUnitParty( i, false );
			}
			
			// The world panel runs party and point selection with the shared dialogs and help
			// balloon.
			yield return m_UIHomeWorld.ExecSelectCombatParty( party_list ,m_UICommonScrollTextDlg ,m_UICommonConfirmDlg,m_UICommonMiniNavi );
			
			
			// Decide means the sortie was confirmed; otherwise the map is hidden and control
			// returns to Top.
			if( m_UIHomeWorld.Decide ){
				// 出撃ボタンで出撃するバトルを保存
				SetCombatPointID();
				
				// The battle data is built after SetCombatPointID has written each party's target.
				s_BattleData = new cBattleData();
				s_BattleData.SetData();
				
				// Ends the Exec loop; Exec then fades and the base controller moves to the
				// "Battle" scene.
				m_isExecFinish = true;
				SetNextScene("Battle");
				cBgm.Stop();
				// バトルで使う初期化
				mbParamManager pbm = GameManager.ParamManager;
				// The player's ads reward count is reset before the battle starts.
				pbm.Player.resetAdsRewardCount();
			} else {
				// On cancel, the map is hidden and the screen revealed again, back on Top.
				m_Phase = eHomePhase.Top;
				m_UIHomeWorld.gameObject.SetActive( false );
				yield return FadeOut();
			}
		}

		/// <summary>
		/// Facility phase: shows the facility panel, lists weapon and armor prices, and starts
		/// investments.
		/// </summary>
		private IEnumerator ExecCity()
		{
			m_UIHomeFacility.UpdateMoneyText( GameManager.ParamManager.Player.Money );
			m_UIHomeFacility.UpdateUnitCountText( GameManager.ParamManager.Player.GetUnitList(false).Count, cPlayer.UNIT_LIST_MAX );
			m_UIHomeFacility.SetFacility();
			m_UIHomeFacility.gameObject.SetActive( true );
			// The same direction object runs both the entry and exit animations of this panel.
			mbUICommonDirection scr = m_UIHomeFacility.UICommonDirection;
			
			scr.startDirection(true, false, true);
			yield return null;
			while( scr.isRunDirection() ){
				yield return null;
			}

			// ヘルプ
			if( !GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstCity] ){
				GameManager.ParamManager.Player.IsShowTuto[(int)eTutorialType.FirstCity] = true;
				GameManager.ParamManager.SaveData.Save();
				yield return m_UICommonScrollTextDlg.Exec( GameManager.ParamManager.GetLocalizeText( "HomeHelp_Facility" ) );
			}
			
			StartCoroutine( m_UICommonMiniNavi.ExecTipsLoop( eNaviMode.Facility ) );
			

			while(true){
				// Escape acts like the back button here without checking the animation state.
				if( Input.GetKeyDown( KeyCode.Escape) ) {
					m_UIHomeFacility.OnPressTop();// 戻るボタン相当
				}
				// eFacilityID.Max means no facility was pressed this frame.
				eFacilityID press_facility = m_UIHomeFacility.PressFacilityBtn;
				// 戻るボタン
				if( m_UIHomeFacility.PressTopBtn ){
					scr.startDirection(false, true, true);
					yield return null;
					while( scr.isRunDirection() ){
						yield return null;
					}
					m_UIHomeFacility.gameObject.SetActive(false);
					m_Phase = eHomePhase.Top;
					break;
				} 
				// 武器一覧
				else if( m_UIHomeFacility.PressWeaponListBtn ){
					// The list flags are plain properties and are cleared before the dialog opens.
					m_UIHomeFacility.PressWeaponListBtn = false;
					List<cEquipData> weapon_list = GameManager.ParamManager.GetEquipDataToList( eEquipType.Weapon );
					string mes = string.Empty;
					for( int i = 0; i < weapon_list.Count; i++ ){
						// Items with no positive price are left out of the list.
						if( weapon_list[i]._price <= 0 ){ continue; }
						// Items above the shop's current level are shown greyed out. For example,
						// an item of level 3 is greyed while the shop is at level 2.
						if( GameManager.ParamManager.Player.GetFacility( eFacilityID.WeaponShop ).Level < weapon_list[i]._level ){
							
							mes += string.Format( "<color=#4C4D4DFF>{0}  {1}G</color>" , GetLocalizeText( string.Format("WeaponName_{0}", weapon_list[i]._itemid) ) , weapon_list[i]._price );
						} else {
							
							mes += string.Format( "{0}  {1}G" , GetLocalizeText( string.Format("WeaponName_{0}", weapon_list[i]._itemid) ) , weapon_list[i]._price );
						}
						// A line break follows every entry except the one at the last index of the
						// full list.
						mes += ( i + 1 < weapon_list.Count ) ? "\n" : string.Empty;
					}
					yield return m_UICommonScrollTextDlg.Exec( mes );
				} 
				// 防具一覧
				else if( m_UIHomeFacility.PressArmorListBtn ){
					m_UIHomeFacility.PressArmorListBtn = false;
					string mes = string.Empty;
					List<cEquipData> armor_list = GameManager.ParamManager.GetEquipDataToList( eEquipType.Armor );
					for( int i = 0; i < armor_list.Count; i++ ){
						// The armor list follows the same rules, using the armor shop's level.
						if( armor_list[i]._price <= 0 ){ continue; }
						if( GameManager.ParamManager.Player.GetFacility( eFacilityID.ArmorShop ).Level < armor_list[i]._level ){
							
							mes += string.Format( "<color=#4C4D4DFF>{0}  {1}G</color>" , GetLocalizeText( string.Format("ArmorName_{0}", armor_list[i]._itemid) ) , armor_list[i]._price );
						} else {
							
							mes += string.Format( "{0}  {1}G" , GetLocalizeText( string.Format("ArmorName_{0}", armor_list[i]._itemid) ) , armor_list[i]._price );
						}
						mes += ( i + 1 < armor_list.Count ) ? "\n" : string.Empty;
					}
					yield return m_UICommonScrollTextDlg.Exec( mes );
				} 
				// 投資
				else if( press_facility != eFacilityID.Max ){
					cFacilityBase facility = GameManager.ParamManager.Player.GetFacility( press_facility );
					// The investment cost is checked first; when money is short, an OK-only
					// message with the name and cost is shown.
					if(GameManager.ParamManager.Player.Money >= facility.InvestCost){
						string format;
						// Some facilities have their own confirm text; the rest use the generic
						// one.
						switch(press_facility)
						{
							case eFacilityID.Market:
								format = GetLocalizeText("HomeInvestConfirmText_Market");
								break;
							case eFacilityID.WeaponShop:
								format = GetLocalizeText("HomeInvestConfirmText_WeaponShop");
								break;
							case eFacilityID.ArmorShop:
								format = GetLocalizeText("HomeInvestConfirmText_ArmourShop");
								break;
							case eFacilityID.WarriorTraining:
								format = GetLocalizeText("HomeInvestConfirmText_Colosseum");
								break;
							case eFacilityID.MagicianTraining:
								format = GetLocalizeText("HomeInvestConfirmText_WizardrySchool");
								break;
							case eFacilityID.PriestTraining:
								format = GetLocalizeText("HomeInvestConfirmText_Cathedral");
								break;
							default:
								format = GetLocalizeText("HomeInvestConfirmText");
								break;
						}
						string mes = string.Format( format , facility.Name , facility.InvestCost );
						yield return m_UICommonConfirmDlg.Exec( true , mes );
						
						if( m_UICommonConfirmDlg.isSelectYes ){
							// After StartInvest, the panel and money are refreshed. The investment
							// is completed in CreateResultText after the next battle.
							GameManager.ParamManager.Player.StartInvest( press_facility );
							m_UIHomeFacility.SetFacility();
							m_UIHomeFacility.UpdateMoneyText( GameManager.ParamManager.Player.Money );
							format = GetLocalizeText("HomeInvestResultText");
							mes = string.Format( format , facility.Name );
							cSe.PlayOneShot( eSeId.PUB_home_build );
							yield return m_UICommonConfirmDlg.Exec( false , mes );
							cSe.PlayOneShot( eSeId.PUB_home_money );
						}
					} else {
						string format = GetLocalizeText("HomeInvestConfirmText2");
						string mes = string.Format( format , facility.Name , facility.InvestCost );
						yield return m_UICommonConfirmDlg.Exec( false , mes );
					}
					// The facility buttons are reset after every investment attempt, accepted or
					// not.
					m_UIHomeFacility.ResetButton();
				}
				yield return null;
			}
			m_UICommonMiniNavi.is_Finish = true;
			m_UIHomeFacility.ResetButton();
		}

		// 結果表示用テキストの生成
		private List<string> CreateResultText(bool is_clear)
		{
			// Builds the report lines and applies every result to the game state. In order, it
			// charges the sortie cost, claims won points, checks the boss castle, plunders points,
			// shares booty, buys equipment, adds experience, reports deaths, runs training,
			// downgrades a facility, finishes investments and adds tax. Each call changes saved
			// data, so it runs once per return from battle.
			mbParamManager pm = GameManager.ParamManager;
			List<string> result_text = new List<string>();
			
			// 戦績
			cBattlePoint[] battle_point_list = pm.GetBattlePointList();
			List<cUnit> unit_list = pm.Player.GetUnitList(false);

			/// 出撃したパーティがあればフラグを立てる
			string mes = string.Empty;
			bool is_sortie = false;
			
			// 賃料処理
			int total_price = 0;
			for( int i = 0 ; i < cBattleData.ENTRY_MAX ; i++ ){
				cUnitParty party = s_BattleData.m_EntryParty[i];
				if( party == null ){ continue; }
				total_price += party.GetCost();
				is_sortie = true;
			}
			// Every party that entered pays its cost whether it won or lost. Money may go negative
			// here; is_sortie records only that some party sortied.
			pm.Player.AddMoney(-total_price);
			
			// The header is always the first line.
			result_text.Add( GetLocalizeText("ResultReport_Head") );
			
			// 戦闘開始
			// 戦闘開始
			bool start_point_report = false;
			// Points won in this battle are collected here, so the plunder step skips them.
			List<uint> battle_point_combat_list = new List<uint>();
			for( int i = 0 ; i < cBattleData.ENTRY_MAX ; i++ ){
				if( s_BattleData.m_isWin[i] ){
					cBattlePoint point = pm.GetBattlePoint( s_BattleData.BattlePointID(i) );
					battle_point_combat_list.Add(point.ID); // この拠点はクリアよ
					// Winning a point hands it to the player's team.
					point.SetTeam( eTeam.Player );
					// The battle start line is added only once, whether the first event is a win
					// here or a plunder below.
					if( !start_point_report ){ // 戦闘開始報告
						start_point_report = true;
						result_text.Add( GetLocalizeText("ResultReport_BattlePoint01") );
					}
					// 戦闘拠点をクリアしたか
					string point_name = GetLocalizeText( "BattlePointName_" + point.ID );
					mes = GetLocalizeText("ResultReport_BattlePoint02");
					result_text.Add( string.Format ( mes , point_name ) );
				}
			}
			
			//　ボスキャスルを解放したかどうか
			bool fOpenBossCastle = false;
			
			//　ボスキャスルを開放済みか
			if(!pm.IsOpenBossCastle){
				//　ボスキャスルの開放ができるか調べる
				pm.updateFlagOpenBossCastle();
				
				// fOpenBossCastle is true only when the castle opened during this call. It chooses
				// the final line, and Exec's own check then plays the castle talk.
				if(pm.IsOpenBossCastle){
					// ボスキャスル開放報告
					result_text.Add( GetLocalizeText("ResultReport_OpenBossCastle") );
					fOpenBossCastle = true;
				}
			}


			// 略奪処理
			bool start_point_plunder = false;
			// Plunder is skipped on a clear; otherwise each point not won this battle is checked
			// with RandomRobbed.
			if( !is_clear ){
				for( int i = 0 ; i < battle_point_list.Length ; i ++){
					// 戦闘拠点を攻略拠点で上書きしたけど通常拠点が残っていたとき
					if( battle_point_combat_list.Contains( battle_point_list[i].ID ) ){ continue; } 
					bool is_plunder = battle_point_list[i].RandomRobbed();
					if( is_plunder ){
						// 略奪メッセージ要素
						if( !start_point_report ){ // 戦闘開始報告
							start_point_report = true;
							result_text.Add( GetLocalizeText("ResultReport_BattlePoint01") );
						}
						// 略奪された拠点
						string point_name = GetLocalizeText( "BattlePointName_" + battle_point_list[i].ID );
						mes = GetLocalizeText("ResultReport_BattlePoint03");
						result_text.Add( string.Format ( mes , point_name ) );
						// Records that something was plundered, which, with no sortie, allows the
						// facility downgrade below.
						start_point_plunder = true;
					}
				}
			}
			// 報酬処理
			for( int i = 0 ; i < cBattleData.ENTRY_MAX ; i++ ){
				// 報酬
				if( s_BattleData.m_isWin[i] ){
					// Booty goes only to winning entries with a party.
					cBattlePoint point = pm.GetBattlePoint( s_BattleData.BattlePointID(i) );
					int reward = point.Reward;
					cUnitParty party = s_BattleData.m_EntryParty[i];
					if( party == null ){ continue; }
					// Each surviving member gets reward / living count, rounded down; e.g. 1000
					// split over 3 living members gives 333 each, so 1 is lost and the report
					// shows 999. A party whose members all died shares nothing.
					int reward_divide = reward / System.Math.Max( 1, party.GetUnitCount_ExceptDead() );
					int	add_money_report = 0;
					for( int j = 0 ; j < party.m_UnitList.Length ; j++ ){
						cUnit unit = party.m_UnitList[ j ];
						if( unit == null ){ continue; }
						if( !unit.isDead ){
							unit.AddMoney( reward_divide ); // 戦利品分配
							add_money_report += reward_divide;
						}
					}
					
					// 戦利品報告
					mes = GetLocalizeText("ResultReport_Booty");
					// The party number is shown one-based, so party ID 0 reads as 1.
					result_text.Add( string.Format ( mes , party.ID + 1 , add_money_report ) );
				}
			}
			
			// 武具 戦利品 
			List<cUnit> equip_report_weapon = new List<cUnit>();
			List<cUnit> equip_report_armor = new List<cUnit>();
			// Living units that owned a unit at the start of this report may buy one item, chosen
			// by CalcBuyEquip from the shop levels.
			for( int i = 0 ; i < unit_list.Count ; i++ ){
				cUnit unit = unit_list[i];
				if( unit.isDead ){ continue; } // 死者は戦利品アイテムを持たない
				cEquipData equip = unit.CalcBuyEquip(pm.Player.WeaponShop.Level , pm.Player.ArmorShop.Level); // 購買
				if( equip == null ){ continue; }
				unit.BuyEquip(equip);
				
				
				// 表示
				if( equip._type == eEquipType.Weapon ){
					equip_report_weapon.Add(unit);
					// Buyers are reported three names per line, joined with "、". For example, four
					// weapon buyers give one line with three names, then a line for the fourth
					// after the loop.
					if( equip_report_weapon.Count >= 3 ){
						string text = string.Empty;
						for( int j = 0 ; j < equip_report_weapon.Count ; j++ ){
							if( j != 0 ){ text += "、"; }
							text += equip_report_weapon[j].Name;
						}
						mes = GetLocalizeText("ResultReport_Hero04");
						result_text.Add( string.Format ( mes , text ) );
						equip_report_weapon.Clear();
					}
				} else if( equip._type == eEquipType.Armor ){
					equip_report_armor.Add(unit);
					if( equip_report_armor.Count >= 3 ){
						string text = string.Empty;
						for( int j = 0 ; j < equip_report_armor.Count ; j++ ){
							if( j != 0 ){ text += "、"; }
							text += equip_report_armor[j].Name;
						}
						mes = GetLocalizeText("ResultReport_Hero05");
						result_text.Add( string.Format ( mes , text ) );
						equip_report_armor.Clear();
					}
				}
			}
			// Flushes the remaining weapon or armor buyers that did not fill a group of three.
			if(equip_report_weapon.Count > 0){
				string text = string.Empty;
				for( int j = 0 ; j < equip_report_weapon.Count ; j++ ){
					if( j != 0 ){ text += "、"; }
					text += equip_report_weapon[j].Name;
				}
				mes = GetLocalizeText("ResultReport_Hero04");
				result_text.Add( string.Format ( mes , text ) );
				equip_report_weapon.Clear();
			}
			
			if(equip_report_armor.Count > 0){
				string text = string.Empty;
				for( int j = 0 ; j < equip_report_armor.Count ; j++ ){
					if( j != 0 ){ text += "、"; }
					text += equip_report_armor[j].Name;
				}
				mes = GetLocalizeText("ResultReport_Hero05");
				result_text.Add( string.Format ( mes , text ) );
				equip_report_armor.Clear();
			}
			
			
			// 経験値処理
			bool report_exp = false;
			for( int i = 0 ; i < cBattleData.ENTRY_MAX ; i++ ){
				// 勝ったメンバーだけ経験値加算
				if( s_BattleData.m_isWin[i] ){
					cBattlePoint point = pm.GetBattlePoint( s_BattleData.BattlePointID(i) );
					cUnitParty party = s_BattleData.m_EntryParty[i];
					if( party == null ){ continue; }
					for( int j = 0 ; j < party.m_UnitList.Length ; j++ ){
						if( party.m_UnitList[j] == null ){ continue; }
						cUnit unit = party.m_UnitList[j];
						// Point experience is split evenly among living members and rounded down.
						// For example, 100 experience over 3 living members gives 33 each. Dead
						// members get nothing.
						int unit_exp = (int)( (float)point.Exp / (float)party.GetUnitCount_ExceptDead() ); // 戦闘拠点の経験値をメンバーで分ける
						bool is_level_up = false;
						
						if( !unit.isDead ){
							is_level_up = unit.AddExp( unit_exp );
						}
						
						// The hero section header is added once and is shared with the death
						// report below.
						if( is_level_up ){
							if( !report_exp ){
								report_exp = true;
								result_text.Add( GetLocalizeText("ResultReport_Hero01") );
							}
							string name = unit.Name;
							mes = GetLocalizeText("ResultReport_Hero02");
							result_text.Add( string.Format ( mes , name ) );
						}
					}
				}
			}
			// 全員の死亡チェック
			int unit_dead_total = 0;
			// Reports each member who died in this battle, then clears the new-death mark so the
			// death is not reported again. The count is added to the death record.
			for( int i = 0 ; i < cBattleData.ENTRY_MAX ; i++ ){
				cBattlePoint point = pm.GetBattlePoint(s_BattleData.BattlePointID(i));
				cUnitParty party = s_BattleData.m_EntryParty[i];
				if( party == null ){ continue; }
				for( int j = 0 ; j < party.m_UnitList.Length ; j++ ){
					if(party.m_UnitList[j] == null || !party.m_UnitList[j].isNewDead){ continue; }
					if( !report_exp ){
						report_exp = true;
						result_text.Add( GetLocalizeText("ResultReport_Hero01") );
					}
					string name = party.m_UnitList[j].Name;
					mes = GetLocalizeText("ResultReport_Hero03");
					result_text.Add( string.Format ( mes , name ) );
					party.m_UnitList[j].ResetNewDead();
					unit_dead_total += 1;
				}
			}
			
			// 訓練場処理
			for( int i = 0 ; i < unit_list.Count ; i++ ){
				// Training gives experience to each unit that is alive and whose PartyIndex
				// matches no entered party's ID.
				cUnit unit = unit_list[i];
				// 戦闘メンバーは除外
				bool is_exclude = false;
				// 戦闘パーティに入ったメンバーは対象外
				for( int j = 0 ; j < s_BattleData.m_EntryParty.Length ; j++ ){
					cUnitParty ep = s_BattleData.m_EntryParty[j];
					if( ep == null ){ continue; }
					if( unit.PartyIndex == ep.ID ){
						is_exclude = true;
						break;
					}
				}
				// 死んでるメンバーは対象外
				if( is_exclude || unit.isDead ){ continue; }
				
				int training_exp = 0;
				bool is_level_up = false;
				// Warriors, magicians and priests get their own facility's training experience;
				// other jobs get 0.
				switch( unit.Job ){
					case eUnitJob.Warrior :		training_exp = pm.Player.WarriorTraining.TrainingExp;		break;
					case eUnitJob.Magician :	training_exp = pm.Player.MagicianTraining.TrainingExp;		break;
					case eUnitJob.Priest :		training_exp = pm.Player.PriestTraining.TrainingExp;		break;
					default : break;
				}
				is_level_up = unit.AddExp( training_exp );
				if( is_level_up ){
					string name = unit.Name;
					mes = GetLocalizeText("ResultReport_Study");
					result_text.Add( string.Format ( mes , name ) );
				}
			}
			
			
			// 施設
			List<string> facility_damage_text = new List<string>();
			// 施設処理（出撃せずに略奪されたら、一つ施設を一段階格下げ）
			if( !is_sortie && start_point_plunder ){
				// 訓練場リスト
				List<eFacilityID> training_list = new List<eFacilityID>();
				// Runs only when no party sortied and a point was plundered. The candidates are
				// facilities that are not investing and are above level 1.
				for( int i = 0 ; i < (int)eFacilityID.Max ; i++ ){
					cFacilityBase facility = pm.Player.GetFacility((eFacilityID)i);
					if(facility.isExecInvest || facility.Level <= 1){ continue; }
					training_list.Add( (eFacilityID)i );
				}
				//  訓練施設が１個以上残っていたら
				if( training_list.Count > 0 ){
					// リストからランダムで施設番号とる
					eFacilityID facility_idx = training_list[ UnityEngine.Random.Range( 0 , training_list.Count ) ];
					
					// ↑の施設番号で、乱数50%以下なら格下げ
					int rate = 50; // 抽選確率%
					// Random.Range with integers excludes the upper bound, so 50 of the 100 values
					// downgrade the chosen facility.
					if( UnityEngine.Random.Range( 0 , 100 ) < rate ){ //これは当選したときのアクション。かぶりはないで、
						cFacilityBase base_facility = pm.Player.GetFacility( facility_idx ); 
						// The downgrade lowers the chosen facility by one level; its name is read
						// after the facility is fetched again.
						pm.Player.SetFacility( base_facility.ID , base_facility.Level - 1, false );
						base_facility = pm.Player.GetFacility( facility_idx ); // 名前取得用	
						
						string name = base_facility.Name;
						mes = GetLocalizeText("ResultReport_Facility02");
						facility_damage_text.Add( string.Format ( mes , name ) );
					}
				}
			}
			

			// まだ投資中の施設
			for( int i = 0 ; i < (int)eFacilityID.Max ; i++ ){
				// Every facility that is still investing finishes here, and a completion line is
				// added for each.
				cFacilityBase facility = pm.Player.GetFacility((eFacilityID)i);
				if(!facility.isExecInvest){ continue; }
				pm.Player.FinishInvest( facility.ID );
				facility = pm.Player.GetFacility((eFacilityID)i); // 名前取得	
				
				string name = facility.Name;
				mes = GetLocalizeText("ResultReport_Facility01");
				result_text.Add( string.Format ( mes , name ) );
			}
			// Downgrade lines are added after the completion lines.
			result_text.AddRange( facility_damage_text ); // おまけで切り抜いておいたのを貼る

			// 徴税処理（敗北と洗濯攻略だけだったら徴税ナシ）
			bool no_normal_point = true;
			for( int i = 0 ; i < battle_point_list.Length ; i ++){
				// This check looks only for a Normal point held by the player.
				if( battle_point_list[i].BattlePointType == eBattlePointType.Normal && battle_point_list[i].Team == eTeam.Player ){ // 通常拠点がある
					no_normal_point = false;
					break;
				}
			}
			int tax_revenue = 0;
			// Tax is the TaxRevenue of every player-held point plus the Market's. For example,
			// points worth 100 and 200 plus a Market worth 50 give 350, unless it is cancelled
			// below.
			for( int i = 0 ; i < battle_point_list.Length ; i ++){
				if( battle_point_list[i].Team == eTeam.Player ){
					tax_revenue += battle_point_list[i].TaxRevenue;
				}
			}
			tax_revenue += pm.Player.Market.TaxRevenue; // 市場は徴税付与拠点を持っていなくても徴税額を得られる
			// Tax is cancelled only when no party sortied and no Normal point is held by the
			// player. The Market's own revenue is cancelled along with the rest.
			if( !is_sortie && no_normal_point ){ // 出撃せず通常拠点も持っていなければ徴税ナシ
				tax_revenue = 0;
			}
			// Nothing is added or reported when the tax comes to zero.
			if( tax_revenue > 0 ){
				pm.Player.AddMoney(tax_revenue);
				mes = GetLocalizeText("ResultReport_tax");
				result_text.Add( string.Format ( mes , tax_revenue ) );
			}
			
			
			// The final line depends on whether the boss castle opened during this call.
			result_text.Add( (!fOpenBossCastle) ? GetLocalizeText("ResultReport_end") : GetLocalizeText("ResultReport_end_satan") );
			
			
			// 戦績
			pm.Record.SetRecord( eRecord.TotalUnitDeadCount, pm.Record.GetRecord( eRecord.TotalUnitDeadCount ) + unit_dead_total );

			// Saves after all changes, including money, experience and facility levels.
			pm.SaveData.Save();

			return result_text;
		}
		
		/// <summary>
		/// Option phase: runs the option panel with the scroll dialog and returns to Top.
		/// </summary>
		private IEnumerator ExecOption()
		{
			yield return m_UIHomeOption.Exec(m_UICommonScrollTextDlg);
			m_Phase = eHomePhase.Top;
			m_UIHomeAudition.gameObject.SetActive( false );
		}

		/// <summary>
		/// Plays a one-off talk with its own music. It loads the battle talk prefab, runs it like
		/// the result panel, destroys it, and restores the Throne music that Exec started.
		/// </summary>
		private IEnumerator playOpenBossCastle(string talk)
		{
			cBgm.Play( eBgmId.Epilogue , 0.5f );
			
			cAssetBundleManager abm = GameManager.Austin.assetBundleManager;

			// The talk prefab is loaded from the battle directory when needed, not in Load.
			cAssetBundle abUI = abm.loadDirectory("PrefabAssets/Battle/" , new string[] { "UIBattle_Talk.prefab" });
			cDebug.LogScreen("abUIロード", 0);

			yield return abUI;
			
			cDebug.LogScreen("abUIロード完", 0);
			
			GameObject obj = Instantiate(abUI.getObjectFromName("UIBattle_Talk.prefab")) as GameObject;
			obj.transform.SetParent(m_UICanvas.transform);
			obj.transform.localScale = Vector3.one;
			// The talk prefab uses the same mbUIHomeResult component, so its text list and Exec
			// work as they do in the result display.
			mbUIHomeResult ui = obj.GetComponent<mbUIHomeResult>();
						
			// キャラの登場
			mbUICommonDirection direction = ui.m_Chara.GetComponent<mbUICommonDirection>();
			direction.startDirection(true, false, true);

			ui.SetTextList(cBattleTalkMan.getTalk(talk));

			// SEなり続けてたら、BGMが小さくなるので、待つ
			while(cJingle.isPlaying){
				yield return null;
			}

			// As in Exec, the talk runs between FadeOut and FadeIn, after the jingle wait.
			yield return FadeOut();
			yield return ui.Exec();
			yield return FadeIn();

			// キャラがフェードアウト
			direction.startDirection(false, false, true);
			// The panel is destroyed only after the character's exit animation has finished.
			while( direction.isRunDirection() ){
				yield return null;
			}

			Destroy(obj);
			
			// Switches back to the Throne music before control returns to Exec.
			cBgm.Play( eBgmId.Throne , 0.5f );
		}
	}
}
