/*
 * Runs the world-map screen where the player pairs unit parties with castles before a battle.
 * ExecSelectCombatParty is the entry coroutine. It loads parties and battle points into the child
 * slot components, plays the opening direction, and then polls the children's latched button flags
 * once per frame. Picking a castle first hands control to SelectParty, and picking a party first
 * hands it to SelectPoint; a finished pair gets the number in m_SelectCount on both sides.
 * Cancelling a pair renumbers later pairs, and the loop ends when the combat or top branch sets
 * m_ExecFinish, leaving the outcome in Decide.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using King.Common;

namespace King.Home
{
    public class mbUIHomeWorld : MonoBehaviour
    {
        public mbUIHomeWorldPoint[] m_UIHomeWorldPoint;     //!< 組みたい城
        public mbUIHomeWorldParty[] m_UIHomeWorldParty;     //!< 組める編成

        public Text m_MoneyText;                            //!< プレイヤーの所持金のテキスト
        public Text m_UnitCountTxt;                         //!< ユニットの所持数テキスト
        public Text m_CostText;                             //!< かかるコストのテキスト

        public Button m_CombatButton;                       //!< 戦闘開始ボタン
        public Image m_CombatBtnImg;                        //!< 戦闘開始ボタンのイメージ
        public Image m_WaitBtnImg;                          //!< 戦闘開始待機ボタンのイメージ

        public GameObject m_Cloud;                          //!< 街の霧エフェクト

        /// <summary>
        /// Set before SelectPoint runs, and that coroutine indexes the party array with it, so it
        /// must hold a valid index while SelectPoint is active.
        /// </summary>
        private int m_SelectParty = -1;                     //!< 選択されている編成 -1〜3
        /// <summary>
        /// Set before SelectParty runs, and that coroutine indexes the castle array with it, so it
        /// must hold a valid index while SelectParty is active.
        /// </summary>
        private int m_SelectPoint = -1;                     //!< 選択されている城 -1〜5
        /// <summary>
        /// Also the number the next pair receives. Pairs stay numbered 0 to m_SelectCount-1 with no
        /// gaps, because the cancel branches shift every later number down by one.
        /// </summary>
        private int m_SelectCount = 0;                      //!< 編成と城の組み合わせ決定してる数
        /// <summary>
        /// Cleared again at the end of ExecSelectCombatParty so that the coroutine can be run
        /// another time.
        /// </summary>
        private bool m_ExecFinish = false;                  //!< 画面モーダルを閉じるか
        /// <summary>
        /// Read by the caller after the coroutine ends. It is true only when combat was pressed and
        /// the money covered the cost.
        /// </summary>
        private bool m_Decide = false;                      //!< 戦闘開始が決定されたか

        /// <summary>
        /// These flags latch clicks from OnPressTop and OnPressCombat until ResetButton clears
        /// them; the coroutines poll them instead of acting inside the click handlers.
        /// </summary>
        private bool m_isPressTopBtn = false;              //!< トップ戻るボタン
        private bool m_isPressCombatBtn = false;           //!< 戦闘開始ボタン

        /// <summary>
        /// 戦闘開始が決定されたか
        /// </summary>
        public bool Decide
        {
            get { return m_Decide; }
        }
        public bool PressTopBtn
        {
            get { return m_isPressTopBtn; }
        }

        /// <summary>
        /// ボタン状態をリセットします。
        /// </summary>
        private void ResetButton()
        {
            // Clears the latched presses here and on every child slot, so one click is handled
            // only once.
            m_isPressTopBtn = false;
            m_isPressCombatBtn = false;
            for (int i = 0; i < m_UIHomeWorldPoint.Length; i++)
            {
                m_UIHomeWorldPoint[i].ResetButton();
            }
            for (int i = 0; i < m_UIHomeWorldParty.Length; i++)
            {
                m_UIHomeWorldParty[i].ResetButton();
            }
        }

        private void Awake()
        {
            this.ResetButton();

            // The fog effect is shown only while the boss castle is not open.
            mbParamManager param_mng = mbGameManager.getInstance().ParamManager;
            if (m_Cloud != null)
                m_Cloud.SetActive(!param_mng.IsOpenBossCastle);
        }
        private void Start()
        {
        }
        private void Update()
        {
        }
        public void OnPressTop()
        {
            m_isPressTopBtn = true;
        }
        public void OnPressCombat()
        {
            m_isPressCombatBtn = true;
        }

        /// <summary>
        /// 現在の所持金表示を更新します。
        /// </summary>
        /// <param name="money">所持金</param>
        private void UpdateMoneyText(int money)
        {
            m_MoneyText.text = money.ToString();
        }
        /// <summary>
        /// 現在のコスト表示を更新します。
        /// </summary>
        /// <param name="cost">かかるコスト</param>
        /// <param name="red">コストが不足しているかどうか</param>
        private void UpdateCostText(int cost, bool red)
        {
            m_CostText.text = cost.ToString();
            // The red flag comes from UpdateMoney, which passes money < cost.
            m_CostText.color = red ? Color.red : Color.white;
        }

        /// <summary>
        /// ユニット数テキストの更新を行います。
        /// </summary>
        public void UpdateUnitCountText(int count, int max)
        {
            mbParamManager param_mng = mbGameManager.getInstance().ParamManager;
            // Picks the format key by whether the count is still below the cap. At count == max,
            // for example 30 of 30, the key ending in Red is used; the localized text is then
            // filled with count and max.
            string color = count < max ? "CommonFraction" : "CommonFractionRed";
            m_UnitCountTxt.text = string.Format( param_mng.GetLocalizeText(color), count, max );
        }

        /// <summary>
        /// 現在の所持金とコストの表示を更新します。
        /// </summary>
        /// <param name="money">所持金</param>
        /// <param name="cost">かかるコスト</param>
        public void UpdateMoney(int money, int cost)
        {
            this.UpdateMoneyText(money);
            // Shows the cost in red when it cannot be paid, for example with money 500 and cost
            // 800.
            this.UpdateCostText(cost, money < cost);
        }

        /// <summary>
        /// ユニット編成を設定します。
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="party">編成</param>
        private void SetUnitParty(int index, cUnitParty party)
        {
            // Slot index equals the position in the party list given to ExecSelectCombatParty.
            m_UIHomeWorldParty[index].SetUnitParty(party);
        }

        /// <summary>
        /// バトルポイントで編成できるか設定します。
        /// </summary>
        private void SetBattlePoint()
        {
            for (int i = 0; i < m_UIHomeWorldPoint.Length; i++)
            {
                m_UIHomeWorldPoint[i].SetBattlePoint();
            }
        }

        /// <summary>
        /// 編成を選択したときの戻り値
        /// </summary>
        /// <param name="max">組み合わせ数MAX</param>
        /// <returns>押された編成ボタンのインデックス</returns>
        private int PressSelect_PartyIndex(int max = -1)
        {
            // Once the pair count reaches max, no new pick is reported; the default of -1 turns
            // the cap off. Example: with 4 usable parties and 2 usable castles, max is 2, so a
            // third pick is ignored.
            if (max != -1 && m_SelectCount >= max)
                return -1;
            // If several slots have latched presses, the first one in array order is returned.
            for (int i = 0; i < m_UIHomeWorldParty.Length; i++)
            {
                if (m_UIHomeWorldParty[i].PressSelectBtn)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 城を選択した時の戻り値
        /// </summary>
        /// <param name="max">組み合わせ数MAX</param>
        /// <returns>押された城ボタンのインデックス</returns>
        private int PressSelect_PointIndex(int max = -1)
        {
            if (max != -1 && m_SelectCount >= max)
                return -1;
            for (int i = 0; i < m_UIHomeWorldPoint.Length; i++)
            {
                if (m_UIHomeWorldPoint[i].PressSelectBtn)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 編成の選択キャンセル
        /// </summary>
        /// <returns>押された編成ボタンのインデックス</returns>
        private int PressCancelSelect_PartyIndex()
        {
            // A press counts here only on a slot that is pending but not yet paired, as the slot's
            // PressCancelSelectBtn defines.
            for (int i = 0; i < m_UIHomeWorldParty.Length; i++)
            {
                if (m_UIHomeWorldParty[i].PressCancelSelectBtn)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 城の選択キャンセル
        /// </summary>
        /// <returns>押された城ボタンのインデックス</returns>
        private int PressCancelSelect_PointIndex()
        {
            for (int i = 0; i < m_UIHomeWorldPoint.Length; i++)
            {
                if (m_UIHomeWorldPoint[i].PressCancelSelectBtn)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 編成のキャンセルボタンが押されたか取得
        /// </summary>
        /// <returns>押された編成ボタンのインデックス</returns>
        private int PressCancelDecide_PartyIndex()
        {
            // Reports a press on a slot that is already paired; the main loop treats this as
            // undoing that pair.
            for (int i = 0; i < m_UIHomeWorldParty.Length; i++)
            {
                if (m_UIHomeWorldParty[i].PressCancelDecideBtn)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 城のキャンセルボタンが押されたか取得
        /// </summary>
        /// <returns>押された城ボタンのインデックス</returns>
        private int PressCancelDecide_PointIndex()
        {
            for (int i = 0; i < m_UIHomeWorldPoint.Length; i++)
            {
                if (m_UIHomeWorldPoint[i].PressCancelDecideBtn)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// かかるコストを計算する
        /// </summary>
        /// <returns>かかるコストの値</returns>
        private int CalcCost()
        {
            // Cost is charged per paired party. Only parties with a pair number are summed, and
            // castles add nothing; for example, paired parties costing 300 and 200 give 500.
            int cost = 0;
            for (int i = 0; i < m_UIHomeWorldParty.Length; i++)
            {
                if( m_UIHomeWorldParty[i].SelectNum != -1 )
                    cost += m_UIHomeWorldParty[i].UnitParty.GetCost();
            }
            return cost;
        }

        /// <summary>
        /// 戦闘開始ボタン更新
        /// </summary>
        private void UpdateCombatBtn()
        {
            // With no pairs the button shows the waiting image. The target graphic follows
            // whichever image is visible, so the button's transition acts on the shown image.
            m_CombatButton.targetGraphic = m_SelectCount > 0 ? m_CombatBtnImg : m_WaitBtnImg;
            m_CombatBtnImg.gameObject.SetActive(m_SelectCount > 0);
            m_WaitBtnImg.gameObject.SetActive(m_SelectCount <= 0);
        }

        /// <summary>
        /// リセットします。
        /// </summary>
        private void Refresh()
        {
            // Clears the pairing state here and on every slot. The slots also drop their party or
            // battle point, so SetUnitParty and SetBattlePoint must run again before the screen is
            // reused.
            m_SelectCount = 0;
            m_SelectParty = -1;
            m_SelectPoint = -1;
            this.UpdateCombatBtn();
            this.ResetButton();
            for (int i = 0; i < m_UIHomeWorldPoint.Length; i++)
            {
                m_UIHomeWorldPoint[i].Refresh();
            }
            for (int i = 0; i < m_UIHomeWorldParty.Length; i++)
            {
                m_UIHomeWorldParty[i].Refresh();
            }
        }

        /// <summary>
        /// エネミーの街の表示を変えるテスト
        /// </summary>
        public void SetWorldPointId()
        {
            if (m_UIHomeWorldPoint == null)
                return;

            // Replaces the thousands part of each castle ID with the player's stage difficulty and
            // keeps the lower three digits. For example, StageDiff 2 turns 1005 into 2005.
            int id = mbGameManager.getInstance().ParamManager.Player.StageDiff * 1000;
            for (int i = 0; i < m_UIHomeWorldPoint.Length; i++)
            {
                m_UIHomeWorldPoint[i].m_PointID = (uint)id + m_UIHomeWorldPoint[i].m_PointID % 1000;
            }
        }

        /// <summary>
        /// 城と編成をセットで戦闘開始有無を受ける（帰還なし）
        /// </summary>
        /// <param name="party_list">編成リスト</param>
        /// <param name="text_dlg">テキストダイアログ</param>
        /// <param name="confirm_dlg">確認ダイアログ</param>
        /// <param name="mini_navi">ナビ</param>
        /// <returns></returns>
        public IEnumerator ExecSelectCombatParty(cUnitParty[] party_list, mbUICommonScrollTextDlg text_dlg, mbUICommonConfirmDlg confirm_dlg, mbUICommonMiniNavi mini_navi)
        {
            // Slot i receives party_list[i], so the list must not be longer than
            // m_UIHomeWorldParty.
            for( int i=0; i<party_list.Length; ++i )
            {
                this.SetUnitParty( i, party_list[i] );
            }

            // IDs are rewritten before SetBattlePoint so that the battle point lookups use the new
            // IDs.
            this.SetWorldPointId();
            this.SetBattlePoint();

            this.gameObject.SetActive(true);

            // Combat input stays off during the opening direction; the main loop turns it on every
            // frame.
            m_CombatButton.interactable = false;

            mbParamManager param_mng = mbGameManager.getInstance().ParamManager;
            int cost = 0;
            int money = param_mng.Player.Money;
            // Cost starts at 0 because nothing is paired yet.
            this.UpdateMoney( money, cost );
            this.UpdateUnitCountText( param_mng.Player.GetUnitList(false).Count, cPlayer.UNIT_LIST_MAX );

            // Requires an mbUICommonDirection component on the same GameObject.
            mbUICommonDirection dir = this.gameObject.GetComponent<mbUICommonDirection>();
            dir.startDirection(true, false, true);

            // One frame passes before isRunDirection is polled.
            yield return null;
            while (dir.isRunDirection()) { yield return null; }

            // The world-map help is shown only once. The flag is set and saved after the dialog
            // finishes.
            if( !param_mng.Player.IsShowTuto[(int)eTutorialType.FirstWorld] )
            {
                yield return text_dlg.Exec( param_mng.GetLocalizeText( "HomeHelp_WorldMap" ) );
                param_mng.Player.IsShowTuto[(int)eTutorialType.FirstWorld] = true;
                param_mng.SaveData.Save();
            }

            int enable_party = 0;
            for( int i=0; i<party_list.Length; ++i )
            {
                if( party_list[i] == null ) continue;

                if( party_list[i].isPossibleCombat() )
                    enable_party++;
            }
            int enable_point = 0;
            for( int i=0; i<m_UIHomeWorldPoint.Length; ++i )
            {
                if( m_UIHomeWorldPoint[i] == null ) continue;

                if( m_UIHomeWorldPoint[i].BattlePoint.isPossibleCombat() )
                    enable_point++;
            }

            // Each pair uses one party and one castle, so the cap is the smaller of the two
            // counts; for example, 3 fighting parties and 5 fighting castles give 3.
            int select_max = (enable_party <= enable_point) ? enable_party : enable_point;
            while (!m_ExecFinish)
            {
                // Escape is handled the same as the top button.
                if( Input.GetKeyDown( KeyCode.Escape ) )
                    m_isPressTopBtn = true;

                // When the navi has finished, its tips loop restarts in the mode that matches
                // whether any pair exists.
                if (mini_navi.is_Finish)
                {
                    eNaviMode mode = m_SelectCount > 0 ? eNaviMode.WorldMap_SelectOK : eNaviMode.WorldMap_Top;
                    StartCoroutine(mini_navi.ExecTipsLoop(mode));
                }

                // ボタンを押せる状態にしておく
                m_CombatButton.interactable = true;
                this.UpdateCombatBtn();

                // Only one branch runs per frame, in this order: castle pick, party pick,
                // castle-pair cancel, party-pair cancel, combat, top.
                int selectPointIndex = this.PressSelect_PointIndex( select_max );
                int selectPartyIndex = this.PressSelect_PartyIndex( select_max );
                int cancelPointIndex = this.PressCancelDecide_PointIndex();
                int cancelPartyIndex = this.PressCancelDecide_PartyIndex();

                if (selectPointIndex != -1)
                {
                    m_SelectPoint = selectPointIndex;
                    m_UIHomeWorldPoint[m_SelectPoint].SelectNow(true);
                    this.ResetButton();

                    // ナビを表示させます。
                    mini_navi.is_Finish = true;
                    yield return null;
                    // [編成を選んでください。]
                    StartCoroutine(mini_navi.ExecTipsLoop(eNaviMode.WorldMap_PartySelect));

                    // Runs the party-choice coroutine to its end. It may add a pair, drop the
                    // pending castle, or, on top or Escape, refresh everything and set
                    // m_ExecFinish.
                    yield return this.SelectParty();

                    // ナビを演出が終わったときにしたいために先延ばしに処理をさせる。
                    // ナビ待機演出を消す。
                    mini_navi.is_Finish = true;
                    // Cost is recomputed after the sub-coroutine because a pair may have been
                    // added.
                    cost = this.CalcCost();
                    this.UpdateMoney( money, cost );
                }
                else if (selectPartyIndex != -1)
                {
                    m_SelectParty = selectPartyIndex;
                    m_UIHomeWorldParty[m_SelectParty].SelectNow(true);
                    this.ResetButton();

                    // ナビを表示させます。
                    mini_navi.is_Finish = true;
                    yield return null;
                    // [城を選んでください。]
                    StartCoroutine(mini_navi.ExecTipsLoop(eNaviMode.WorldMap_PointSelect));

                    // Mirror of the castle branch: it waits for a castle to pair with the pending
                    // party.
                    yield return this.SelectPoint();

                    // ナビを演出が終わったときにしたいために先延ばしに処理をさせる。
                    // ナビ待機演出を消す。
                    mini_navi.is_Finish = true;
                    cost = this.CalcCost();
                    this.UpdateMoney( money, cost );
                }
                else if (cancelPointIndex != -1)
                {
                    // Example: pairs 0, 1 and 2 exist and the castle of pair 1 is pressed. That
                    // castle is cleared, castle 2 becomes 1, party 1 is cancelled, party 2 becomes
                    // 1, and m_SelectCount falls to 2.
                    int cancel_num = m_UIHomeWorldPoint[cancelPointIndex].SelectNum;
                    m_UIHomeWorldPoint[cancelPointIndex].Cancel();

                    //エネミーのグループを繰り上げる
                    for( int i = 0; i < m_UIHomeWorldPoint.Length; ++i )
                    {
                        int num = m_UIHomeWorldPoint[i].SelectNum;
                        if( num > cancel_num )
                            m_UIHomeWorldPoint[i].Decide( num-1, (uint)eUnitPartyType.Boss );
                    }

                    //プレイヤーユニット隊のグループを繰り上げる
                    for( int i = 0; i < m_UIHomeWorldParty.Length; ++i )
                    {
                        int num = m_UIHomeWorldParty[i].SelectNum;
                        if( num == cancel_num )
                            m_UIHomeWorldParty[i].Cancel();
                        else if( num > cancel_num )
                            m_UIHomeWorldParty[i].Decide( num - 1 );
                    }

                    m_SelectCount--;
                    this.ResetButton();

                    // ナビを表示させます。
                    mini_navi.is_Finish = true;
                    yield return null;
                    // アイコンの状況で変化
                    eNaviMode mode = m_SelectCount > 0 ? eNaviMode.WorldMap_SelectOK : eNaviMode.WorldMap_Top;
                    StartCoroutine(mini_navi.ExecTipsLoop(mode));

                    cost = this.CalcCost();
                    this.UpdateMoney( money, cost );
                    this.UpdateCombatBtn();
                }
                else if (cancelPartyIndex != -1)
                {
                    // Mirror of the castle cancel, started from the party side: the castle holding
                    // the same number loses its pair.
                    int cancel_num = m_UIHomeWorldParty[cancelPartyIndex].SelectNum;
                    m_UIHomeWorldParty[cancelPartyIndex].Cancel();

                    //エネミーのグループを消して繰り上げる
                    for( int i = 0; i < m_UIHomeWorldPoint.Length; ++i )
                    {
                        int num = m_UIHomeWorldPoint[i].SelectNum;
                        if (num == cancel_num)
                            m_UIHomeWorldPoint[i].Cancel();
                        else if( num > cancel_num)
                            m_UIHomeWorldPoint[i].Decide( num - 1, (uint)eUnitPartyType.Boss );
                    }

                    //プレイヤーユニット隊のグループを繰り上げる
                    for( int i = 0; i < m_UIHomeWorldParty.Length; ++i )
                    {
                        int num = m_UIHomeWorldParty[i].SelectNum;
                        if( num > cancel_num )
                            m_UIHomeWorldParty[i].Decide(num-1);
                    }

                    m_SelectCount--;
                    this.ResetButton();

                    // ナビを表示させます。
                    mini_navi.is_Finish = true;
                    yield return null;
                    // アイコンの状況で変化
                    eNaviMode mode = m_SelectCount > 0 ? eNaviMode.WorldMap_SelectOK : eNaviMode.WorldMap_Top;
                    StartCoroutine(mini_navi.ExecTipsLoop(mode));

                    cost = this.CalcCost();
                    this.UpdateMoney( money, cost );
                    this.UpdateCombatBtn();
                }
                else if (m_isPressCombatBtn)
                {
                    // Money was read when the screen opened and is not read again inside the loop.
                    if (cost <= money)
                    {
                        // 出陣ＳＥ再生
                        TallaVio.AUSM.cJingle.Play( TallaVio.AUSM.eJingleId.Departure );
                        m_Decide = true;
                        m_ExecFinish = true;
                    }
                    else
                    {
                        // On a shortage a dialog is shown and the press is dropped, so the player
                        // stays on the screen.
                        yield return confirm_dlg.Exec(false, mbGameManager.getInstance().ParamManager.GetLocalizeText("CommonShortageMoney"));
                        this.ResetButton();
                    }
                }
                else if (m_isPressTopBtn)
                {
                    // Plays the closing direction and waits for it, then clears all pairing.
                    dir.startDirection(false, true, true);
                    yield return null;
                    while (dir.isRunDirection()) { yield return null; }
                    m_Decide = false;
                    m_ExecFinish = true;
                    this.Refresh();
                }

                yield return null;
            }

            // Reset so that a later call to ExecSelectCombatParty enters its loop.
            m_ExecFinish = false;
        }

        /// <summary>
        /// 編成で城を選択中
        /// </summary>
        private IEnumerator SelectPoint()
        {
            // Combat is blocked while a party waits for its castle; the main loop enables it again
            // on its next pass.
            m_CombatButton.interactable = false;

            for (int i = 0; i < m_UIHomeWorldPoint.Length; i++)
            {
                // Castles blink to show they can be chosen; PlaySelectAnim leaves paired or
                // non-fighting castles still.
                m_UIHomeWorldPoint[i].PlaySelectAnim(true);
            }

            while (true)
            {
                if( Input.GetKeyDown( KeyCode.Escape ) )
                    m_isPressTopBtn = true;

                // No cap is passed, because the main loop checked the cap before entering.
                int selectPointIndex = this.PressSelect_PointIndex();
                int selectPartyIndex = this.PressSelect_PartyIndex();
                int cancelPartyIndex = this.PressCancelSelect_PartyIndex();

                //城を決定した
                if (selectPointIndex != -1)
                {
                    // The pending party and the chosen castle share the current number. The castle
                    // also stores the party ID for its number text and flag, and then the count
                    // moves on.
                    m_UIHomeWorldParty[m_SelectParty].Decide(m_SelectCount);
                    m_UIHomeWorldPoint[selectPointIndex].Decide(m_SelectCount, m_UIHomeWorldParty[m_SelectParty].UnitParty.ID );
                    m_SelectCount++;
                    m_SelectParty = -1;

                    // 決定ＳＥ
                    TallaVio.AUSM.cSe.PlayOneShot( TallaVio.AUSM.eSeId.PUB_home_link );

                    break;
                }
                else if(selectPartyIndex != -1)
                {
                    // Pressing another free party moves the pending selection to it.
                    m_UIHomeWorldParty[m_SelectParty].SelectNow(false);
                    m_SelectParty = selectPartyIndex;
                    m_UIHomeWorldParty[m_SelectParty].SelectNow(true);
                    this.ResetButton();
                }
                else if (cancelPartyIndex != -1)
                {
                    // Pressing the pending party again drops the selection without making a pair.
                    m_UIHomeWorldParty[m_SelectParty].SelectNow(false);
                    m_SelectParty = -1;
                    break;
                }
                else if (m_isPressTopBtn)
                {
                    // Top or Escape here refreshes at once and sets m_ExecFinish. The main loop
                    // then ends after this coroutine returns, without running its own closing
                    // direction.
                    m_Decide = false;
                    m_ExecFinish = true;
                    this.Refresh();
                    break;
                }

                yield return null;
            }

            // Presses are cleared and blinking stops on every exit, whichever branch broke the
            // loop.
            this.ResetButton();

            for (int i = 0; i < m_UIHomeWorldPoint.Length; i++)
            {
                m_UIHomeWorldPoint[i].PlaySelectAnim(false);
            }
        }
        /// <summary>
        /// 城の編成で編成を選択中
        /// </summary>
        private IEnumerator SelectParty()
        {
            // Same flow as SelectPoint, run from the castle side.
            m_CombatButton.interactable = false;

            for (int i = 0; i < m_UIHomeWorldParty.Length; i++)
            {
                m_UIHomeWorldParty[i].PlaySelectAnim(true);
            }

            while (true)
            {
                if( Input.GetKeyDown( KeyCode.Escape ) )
                    m_isPressTopBtn = true;

                int selectPartyIndex = this.PressSelect_PartyIndex();
                int selectPointIndex = this.PressSelect_PointIndex();
                int cancelPointIndex = this.PressCancelSelect_PointIndex();

                //ユニット編成を決定した
                if ( selectPartyIndex != -1 )
                {
                    // The pending castle and the chosen party share the current number, and the
                    // castle records the party ID.
                    m_UIHomeWorldPoint[m_SelectPoint].Decide(m_SelectCount, m_UIHomeWorldParty[selectPartyIndex].UnitParty.ID);
                    m_UIHomeWorldParty[selectPartyIndex].Decide(m_SelectCount);
                    m_SelectCount++;
                    m_SelectPoint = -1;

                    // 決定ＳＥ
                    TallaVio.AUSM.cSe.PlayOneShot( TallaVio.AUSM.eSeId.PUB_home_link );

                    break;
                }
                else if (selectPointIndex != -1)
                {
                    // Pressing another free castle moves the pending selection to it.
                    m_UIHomeWorldPoint[m_SelectPoint].SelectNow(false);
                    m_SelectPoint = selectPointIndex;
                    m_UIHomeWorldPoint[m_SelectPoint].SelectNow(true);
                    this.ResetButton();
                }
                else if (cancelPointIndex != -1)
                {
                    // Pressing the pending castle again drops the selection without making a pair.
                    m_UIHomeWorldPoint[m_SelectPoint].SelectNow(false);
                    m_SelectPoint = -1;
                    break;
                }
                else if (m_isPressTopBtn)
                {
                    m_Decide = false;
                    m_ExecFinish = true;
                    this.Refresh();
                    break;
                }

                yield return null;
            }

            this.ResetButton();

            for (int i = 0; i < m_UIHomeWorldParty.Length; i++)
            {
                m_UIHomeWorldParty[i].PlaySelectAnim(false);
            }
        }
    }
}
