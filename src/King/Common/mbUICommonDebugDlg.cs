/*
 * Provides a debug panel that builds a unit and adds it, or a sum of money, to the player's data.
 * Button handlers only record which button was pressed. Exec, run as a coroutine, checks these
 * records each frame, applies arrow presses through UpdateValue and runs AddUnit or AddMoney,
 * which save the data and then show the confirm dialog passed in and wait for it to close.
 * Activating the object runs OnEnable, which clears pending presses and resets every value through
 * Init. Each opening therefore starts at level 1, the Warrior job, the first weapon and armor of
 * that job, and zero for the rest. The conquest button is the exception: it changes battle points
 * at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace King.Common
{
    //------------------------------------------------------------------
    // 共通の．．．ダイアログ
    //------------------------------------------------------------------
    public class mbUICommonDebugDlg : MonoBehaviour
    {
        /// <summary>
        /// Identifies the one arrow button waiting to be applied; None means no press is pending.
        /// Each value matches one OnPress handler and one case in UpdateValue.
        /// </summary>
        enum eUpDownBtn
        {
            None,
            LevelUp,
            LevelDown,
            JobUp,
            JobDown,
            WeaponUp,
            WeaponDown,
            ArmorUp,
            ArmorDown,
            HobbyUp,
            HobbyDown,
            HobbyUp2,
            HobbyDown2,
            SkillUp,
            SkillDown,
            SkillUp2,
            SkillDown2,
            MoneyUp,
            MoneyDown,
            MoneyUp2,
            MoneyDown2,
        };
        
        /// <summary>
        /// Labels that show the current values; Init and each case in UpdateValue rewrite the
        /// matching label as soon as the value changes.
        /// </summary>
        [SerializeField]
        private Text  m_LevelTxt;
        [SerializeField]
        private Text  m_JobTxt;
        [SerializeField]
        private Text  m_WeaponTxt;
        [SerializeField]
        private Text  m_ArmorTxt;
        [SerializeField]
        private Text  m_HobbyTxt;
        [SerializeField]
        private Text  m_SkillTxt;
        [SerializeField]
        private Text  m_MoneyTxt;

        /// <summary>
        /// Equipment of the selected job only, filtered from the full weapon and armor lists;
        /// m_WeaponIdx and m_ArmorIdx index into these lists.
        /// </summary>
        private List<cEquipData>  m_WeaponDataList;
        private List<cEquipData>  m_ArmorDataList;
        private int               m_Level;
        private eUnitJob          m_Job;
        private int               m_WeaponIdx;
        private int               m_ArmorIdx;
        /// <summary>
        /// Stepped within 1 to 100 by UpdateValue, but set to 0 by Init.
        /// </summary>
        private uint              m_HobbyID;
        private uint              m_SkillID;
        /// <summary>
        /// Amount passed to AddMoney; it can be negative, because the down buttons subtract.
        /// </summary>
        private int               m_Money;
        private bool              m_isPressCloseBtn;   // 閉じるボタンを押したか
        private bool              m_isPressAddUnitBtn; // ユニット追加ボタンを押したか
        private bool              m_isPressAddMoneyBtn;// お金追加ボタンを押したか
        /// <summary>
        /// Holds only the latest arrow press; a second press before Exec checks replaces the first.
        /// </summary>
        private eUpDownBtn        m_PressArrowBtn;     // タップした矢印ボタン

        
        //------------------------------------------------------------------
        // オブジェクトが有効になった時
        //------------------------------------------------------------------
        void OnEnable()
        {
            // Clears pending presses before Init, so nothing left over from the last session acts
            // when the panel opens again.
            ResetButton();
            Init();
        }
                

        //------------------------------------------------------------------
        // 初期化
        //------------------------------------------------------------------
        void Start()
        {
        }


        //------------------------------------------------------------------
        // メインループ
        //------------------------------------------------------------------
        void Update ()
        {
        }



        //------------------------------------------------------------------
        // 初期化
        //------------------------------------------------------------------
        public void Init()
        {
            m_Level      = 1;
            m_Job        = eUnitJob.Warrior;
            m_WeaponIdx  = 0;
            m_ArmorIdx   = 0;
            m_HobbyID    = 0;
            m_SkillID    = 0;
            m_Money      = 0;
            m_LevelTxt.text  = m_Level.ToString();
            m_JobTxt.text    = m_Job.ToString();
            // The lists are filtered after m_Job is set to Warrior, so they hold that job's
            // equipment; the labels then show the item id of entry 0.
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            m_WeaponDataList = pm.GetEquipDataToList( eEquipType.Weapon ).FindAll( x => x._job == m_Job );
            m_ArmorDataList  = pm.GetEquipDataToList( eEquipType.Armor ).FindAll( x => x._job == m_Job );
            // Indexes entry 0 directly, so the job needs at least one weapon entry and one armor
            // entry.
            m_WeaponTxt.text = m_WeaponDataList[m_WeaponIdx]._itemid.ToString();
            m_ArmorTxt.text  = m_ArmorDataList[m_ArmorIdx]._itemid.ToString();
            m_HobbyTxt.text  = m_HobbyID.ToString();
            m_SkillTxt.text  = m_SkillID.ToString();
            m_MoneyTxt.text  = m_Money.ToString();
        }



        //------------------------------------------------------------------
        // ボタンのイベントをリセットする
        //------------------------------------------------------------------
        public void ResetButton()
        {
            // Clears every press record at once; Exec calls this after handling any press, so
            // other presses made in the same frame are dropped.
            m_isPressCloseBtn    = false;
            m_isPressAddUnitBtn  = false;
            m_isPressAddMoneyBtn = false;
            m_PressArrowBtn      = eUpDownBtn.None;
        }


        //------------------------------------------------------------------
        // 閉じるボタンが押された
        //------------------------------------------------------------------
        public void OnPressClose()
        {
            m_isPressCloseBtn = true;
        }


        //------------------------------------------------------------------
        // ユニット追加ボタンが押された
        //------------------------------------------------------------------
        public void OnPressAddUnit()
        {
            m_isPressAddUnitBtn = true;
        }


        //------------------------------------------------------------------
        // お金追加ボタンが押された
        //------------------------------------------------------------------
        public void OnPressAddMoney()
        {
            m_isPressAddMoneyBtn = true;
        }


        //------------------------------------------------------------------
        // レベルアップボタンが押された
        //------------------------------------------------------------------
        public void OnPressLevelUp()
        {
            // Each arrow handler only records its button; the value changes on Exec's next check,
            // inside UpdateValue.
            m_PressArrowBtn = eUpDownBtn.LevelUp;
        }
        
        
        //------------------------------------------------------------------
        // レベルダウンボタンが押された
        //------------------------------------------------------------------
        public void OnPressLevelDown()
        {
            m_PressArrowBtn = eUpDownBtn.LevelDown;
        }


        //------------------------------------------------------------------
        // ジョブアップボタンが押された
        //------------------------------------------------------------------
        public void OnPressJobUp()
        {
            m_PressArrowBtn = eUpDownBtn.JobUp;
        }


        //------------------------------------------------------------------
        // ジョブダウンボタンが押された
        //------------------------------------------------------------------
        public void OnPressJobDown()
        {
            m_PressArrowBtn = eUpDownBtn.JobDown;
        }


        //------------------------------------------------------------------
        // 武器アップボタンが押された
        //------------------------------------------------------------------
        public void OnPressWeaponUp()
        {
            m_PressArrowBtn = eUpDownBtn.WeaponUp;
        }


        //------------------------------------------------------------------
        // 武器ダウンボタンが押された
        //------------------------------------------------------------------
        public void OnPressWeaponDown()
        {
            m_PressArrowBtn = eUpDownBtn.WeaponDown;
        }


        //------------------------------------------------------------------
        // 防具アップボタンが押された
        //------------------------------------------------------------------
        public void OnPressArmorUp()
        {
            m_PressArrowBtn = eUpDownBtn.ArmorUp;
        }


        //------------------------------------------------------------------
        // 防具ダウンボタンが押された
        //------------------------------------------------------------------
        public void OnPressArmorDown()
        {
            m_PressArrowBtn = eUpDownBtn.ArmorDown;
        }

        
        //------------------------------------------------------------------
        // 趣味アップボタンが押された
        //------------------------------------------------------------------
        public void OnPressHobbyUp()
        {
            m_PressArrowBtn = eUpDownBtn.HobbyUp;
        }


        //------------------------------------------------------------------
        // 趣味ダウンボタンが押された
        //------------------------------------------------------------------
        public void OnPressHobbyDown()
        {
            m_PressArrowBtn = eUpDownBtn.HobbyDown;
        }


        //------------------------------------------------------------------
        // 趣味アップ２ボタンが押された
        //------------------------------------------------------------------
        public void OnPressHobbyUp2()
        {
            m_PressArrowBtn = eUpDownBtn.HobbyUp2;
        }


        //------------------------------------------------------------------
        // 趣味ダウン２ボタンが押された
        //------------------------------------------------------------------
        public void OnPressHobbyDown2()
        {
            m_PressArrowBtn = eUpDownBtn.HobbyDown2;
        }


        //------------------------------------------------------------------
        // スキルアップボタンが押された
        //------------------------------------------------------------------
        public void OnPressSkillUp()
        {
            m_PressArrowBtn = eUpDownBtn.SkillUp;
        }


        //------------------------------------------------------------------
        // スキルダウンボタンが押された
        //------------------------------------------------------------------
        public void OnPressSkillDown()
        {
            m_PressArrowBtn = eUpDownBtn.SkillDown;
        }


        //------------------------------------------------------------------
        // スキルアップ２ボタンが押された
        //------------------------------------------------------------------
        public void OnPressSkillUp2()
        {
            m_PressArrowBtn = eUpDownBtn.SkillUp2;
        }


        //------------------------------------------------------------------
        // スキルダウン２ボタンが押された
        //------------------------------------------------------------------
        public void OnPressSkillDown2()
        {
            m_PressArrowBtn = eUpDownBtn.SkillDown2;
        }


        //------------------------------------------------------------------
        // 金アップボタンが押された
        //------------------------------------------------------------------
        public void OnPressMoneyUp()
        {
            m_PressArrowBtn = eUpDownBtn.MoneyUp;
        }


        //------------------------------------------------------------------
        // 金ダウンボタンが押された
        //------------------------------------------------------------------
        public void OnPressMoneyDown()
        {
            m_PressArrowBtn = eUpDownBtn.MoneyDown;
        }


        //------------------------------------------------------------------
        // 金アップ２ボタンが押された
        //------------------------------------------------------------------
        public void OnPressMoneyUp2()
        {
            m_PressArrowBtn = eUpDownBtn.MoneyUp2;
        }


        //------------------------------------------------------------------
        // 金ダウン２ボタンが押された
        //------------------------------------------------------------------
        public void OnPressMoneyDown2()
        {
            m_PressArrowBtn = eUpDownBtn.MoneyDown2;
        }


        //------------------------------------------------------------------
        // 征圧ボタンが押された
        //------------------------------------------------------------------
        public void OnPressSeiatsu()
        {
            // Acts at once, not through Exec: every battle point of Normal type is set to the
            // Player team, and the others are left as they are. Nothing is saved here.
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            cBattlePoint[]  bp_list = pm.GetBattlePointList();
            for( int i = 0; i < bp_list.Length; i++ )
            {
                if( bp_list[i].BattlePointType == eBattlePointType.Normal )
                {
                    bp_list[i].SetTeam( eTeam.Player );
                }
            }
        }


        //------------------------------------------------------------------
        // 押された矢印ボタンに紐付いているパラメータを変化させる
        //------------------------------------------------------------------
        private void UpdateValue( eUpDownBtn press_btn )
        {
            // Applies one press: each case changes its value with a wrap or a guard, then rewrites
            // the label. pm is used only by the job cases.
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            int wk;
            switch( press_btn )
            {
                case eUpDownBtn.LevelUp:
                    // Cycles through 1 to cUnit.LEVEL_MAX: Up at the maximum goes back to 1.
                    m_Level++;
                    if( m_Level > cUnit.LEVEL_MAX )
                    {
                        m_Level = 1;
                    }
                    m_LevelTxt.text = m_Level.ToString();
                    break;

                case eUpDownBtn.LevelDown:
                    // Down below 1 wraps to cUnit.LEVEL_MAX.
                    m_Level--;
                    if( m_Level < 1 )
                    {
                        m_Level = cUnit.LEVEL_MAX;
                    }
                    m_LevelTxt.text = m_Level.ToString();
                    break;

                case eUpDownBtn.JobUp:
                    // Steps the job's integer value through 1 to 3 in a cycle: 3 + 1 = 4 becomes
                    // 1. The enum's value 0 is never reached this way.
                    wk = ( int )m_Job + 1;
                    if( wk > 3 )
                    {
                        wk = 1;
                    }
                    m_Job           = ( eUnitJob )wk;
                    m_JobTxt.text   = m_Job.ToString();
                    // A new job needs its own equipment, so both lists are rebuilt and both
                    // indices go back to 0; an old index could be past the end of a shorter list.
                    m_WeaponDataList = pm.GetEquipDataToList( eEquipType.Weapon ).FindAll( x => x._job == m_Job );
                    m_ArmorDataList  = pm.GetEquipDataToList( eEquipType.Armor ).FindAll( x => x._job == m_Job );
                    m_WeaponIdx      = 0;
                    m_WeaponTxt.text = m_WeaponDataList[m_WeaponIdx]._itemid.ToString();
                    m_ArmorIdx       = 0;
                    m_ArmorTxt.text  = m_ArmorDataList[m_ArmorIdx]._itemid.ToString();
                    break;

                case eUpDownBtn.JobDown:
                    // 1 - 1 = 0 becomes 3, the reverse of the Up cycle.
                    wk = ( int )m_Job - 1;
                    if( wk < 1 )
                    {
                        wk = 3;
                    }
                    m_Job           = ( eUnitJob )wk;
                    m_JobTxt.text   = m_Job.ToString();
                    m_WeaponDataList = pm.GetEquipDataToList( eEquipType.Weapon ).FindAll( x => x._job == m_Job );
                    m_ArmorDataList  = pm.GetEquipDataToList( eEquipType.Armor ).FindAll( x => x._job == m_Job );
                    m_WeaponIdx      = 0;
                    m_WeaponTxt.text = m_WeaponDataList[m_WeaponIdx]._itemid.ToString();
                    m_ArmorIdx       = 0;
                    m_ArmorTxt.text  = m_ArmorDataList[m_ArmorIdx]._itemid.ToString();
                    break;

                case eUpDownBtn.WeaponUp:
                    m_WeaponIdx++;
                    // Wraps past the last entry to 0: with 3 weapons, index 2 goes to 0.
                    if( m_WeaponIdx > m_WeaponDataList.Count - 1 )
                    {
                        m_WeaponIdx = 0;
                    }
                    m_WeaponTxt.text = m_WeaponDataList[m_WeaponIdx]._itemid.ToString();
                    break;

                case eUpDownBtn.WeaponDown:
                    m_WeaponIdx--;
                    // From 0, wraps to the last entry, Count - 1.
                    if( m_WeaponIdx < 0 )
                    {
                        m_WeaponIdx = m_WeaponDataList.Count - 1;
                    }
                    m_WeaponTxt.text = m_WeaponDataList[m_WeaponIdx]._itemid.ToString();
                    break;

                case eUpDownBtn.ArmorUp:
                    // Same wrap as the weapon index, over the armor list.
                    m_ArmorIdx++;
                    if( m_ArmorIdx > m_ArmorDataList.Count - 1 )
                    {
                        m_ArmorIdx = 0;
                    }
                    m_ArmorTxt.text = m_ArmorDataList[m_ArmorIdx]._itemid.ToString();
                    break;

                case eUpDownBtn.ArmorDown:
                    m_ArmorIdx--;
                    if( m_ArmorIdx < 0 )
                    {
                        m_ArmorIdx = m_ArmorDataList.Count - 1;
                    }
                    m_ArmorTxt.text = m_ArmorDataList[m_ArmorIdx]._itemid.ToString();
                    break;

                case eUpDownBtn.HobbyUp:
                    // Cycles within 1 to 100: from the starting 0 the first Up gives 1, and 100
                    // wraps to 1.
                    m_HobbyID++;
                    if( m_HobbyID > 100 )
                    {
                        m_HobbyID = 1;
                    }
                    m_HobbyTxt.text = m_HobbyID.ToString();
                    break;

                case eUpDownBtn.HobbyDown:
                    // uint: 0 - 1 wraps round to uint.MaxValue, so the "> 100" check catches it.
                    m_HobbyID--;
                    if( m_HobbyID < 1 || m_HobbyID > 100 )
                    {
                        m_HobbyID = 100;
                    }
                    m_HobbyTxt.text = m_HobbyID.ToString();
                    break;

                case eUpDownBtn.HobbyUp2:
                    // Steps by 10 only while below 91, so the result is at most 100: 85 becomes
                    // 95, and 95 stays unchanged.
                    if( m_HobbyID < 91 )
                    {
                        m_HobbyID += 10;
                        if( m_HobbyID > 100 )
                        {
                            m_HobbyID = 1;
                        }                    
                        m_HobbyTxt.text = m_HobbyID.ToString();
                    }
                    break;

                case eUpDownBtn.HobbyDown2:
                    // Steps down by 10 only above 9: 25 becomes 15, and 10 becomes 0, which the
                    // next check turns into 100. Values 0 to 9 do not change.
                    if( m_HobbyID > 9 )
                    {
                        m_HobbyID -= 10;
                        if( m_HobbyID < 1 )
                        {
                            m_HobbyID = 100;
                        }                    
                        m_HobbyTxt.text = m_HobbyID.ToString();
                    }
                    break;

                case eUpDownBtn.SkillUp:
                    // The skill ID follows the same 1 to 100 rules as the hobby ID.
                    m_SkillID++;
                    if( m_SkillID > 100 )
                    {
                        m_SkillID = 1;
                    }
                    m_SkillTxt.text = m_SkillID.ToString();
                    break;

                case eUpDownBtn.SkillDown:
                    // From 1 the result is 0, and from 0 the uint wraps past 100; both are set to
                    // 100, as in HobbyDown.
                    m_SkillID--;
                    if( m_SkillID < 1 || m_SkillID > 100 )
                    {
                        m_SkillID = 100;
                    }
                    m_SkillTxt.text = m_SkillID.ToString();
                    break;

                case eUpDownBtn.SkillUp2:
                    // For example, 90 becomes 100; at 91 or more nothing changes.
                    if( m_SkillID < 91 )
                    {
                        m_SkillID += 10;
                        if( m_SkillID > 100 )
                        {
                            m_SkillID = 1;
                        }
                        m_SkillTxt.text = m_SkillID.ToString();
                    }
                    break;

                case eUpDownBtn.SkillDown2:
                    if( m_SkillID > 9 )
                    {
                        m_SkillID -= 10;
                        if( m_SkillID < 1 )
                        {
                            m_SkillID = 100;
                        }
                        m_SkillTxt.text = m_SkillID.ToString();
                    }
                    break;
                    
                case eUpDownBtn.MoneyUp:
                    // Adds 10000 while the amount is below 999999999; the check comes before the
                    // add, so 0 becomes 10000.
                    if( m_Money < 999999999 )
                    {
                        m_Money += 10000;
                        m_MoneyTxt.text = m_Money.ToString();
                    }
                    break;
                    
                case eUpDownBtn.MoneyDown:
                    // Subtracts 10000 while the amount is above -999999999, so negative amounts
                    // can be set.
                    if( m_Money > -999999999 )
                    {
                        m_Money -= 10000;
                        m_MoneyTxt.text = m_Money.ToString();
                    }
                    break;
                    
                case eUpDownBtn.MoneyUp2:
                    // Larger step of 100000, under the same limit as MoneyUp.
                    if( m_Money < 999999999 )
                    {
                        m_Money += 100000;
                        m_MoneyTxt.text = m_Money.ToString();
                    }
                    break;
                    
                case eUpDownBtn.MoneyDown2:
                    // Larger step of 100000, under the same limit as MoneyDown.
                    if( m_Money > -999999999 )
                    {
                        m_Money -= 100000;
                        m_MoneyTxt.text = m_Money.ToString();
                    }
                    break;                    
                    
                default:
                    break;
            }
        }


        //------------------------------------------------------------------
        // ユニットを追加する
        //------------------------------------------------------------------
        private IEnumerator AddUnit( mbUICommonConfirmDlg dlg )
        {
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            // Looks up the base data for the chosen job and level. If none is found, or
            // GetUnitRemainCount returns 0 or less, only the error message is shown and nothing
            // changes.
            cUnitData data = pm.GetUnitData( m_Job, m_Level );
            if( data == null || pm.Player.GetUnitRemainCount() <= 0 )
            {
                yield return dlg.Exec( false, "エラー" );
            }
            else
            {
                // Builds the unit from the selected hobby and skill IDs and the item ids of the
                // selected weapon and armor entries.
                cUnit unit     = new cUnit( data, m_HobbyID, m_SkillID, m_WeaponDataList[m_WeaponIdx]._itemid, m_ArmorDataList[m_ArmorIdx]._itemid );
                pm.Player.AddUnit( unit );
                // Read, incremented and written back, so the employ count grows by one for each
                // unit added.
                int employ_count = pm.Record.GetRecord( eRecord.TotalEmployUnitCount );
                pm.Record.SetRecord( eRecord.TotalEmployUnitCount, ++employ_count );
                // SetRecord keeps the larger of this unit's level and the level already recorded.
                pm.Record.SetRecord( eRecord.TotalEmployUnitLvMax, unit.Level );
                // Saved before the message, so the change is already stored while the dialog is
                // still open.
                pm.SaveData.Save();
                // Yielding the dialog's Exec runs it as a nested coroutine, so this method ends
                // only after the message is closed.
                yield return dlg.Exec( false, "勇者を追加しました" );
            }
        }


        //------------------------------------------------------------------
        // お金を追加する
        //------------------------------------------------------------------
        private IEnumerator AddMoney( mbUICommonConfirmDlg dlg )
        {
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            // Passes the current amount, which can be 0 or negative; m_Money is not reset
            // afterwards, so pressing again adds the same amount.
            pm.Player.AddMoney( m_Money );
            pm.SaveData.Save();
            yield return dlg.Exec( false, "お金を追加しました" );
        }
        
        
        //------------------------------------------------------------------
        // メインループ
        //------------------------------------------------------------------
        public IEnumerator Exec( mbUICommonConfirmDlg dlg )
        {
            // Activating runs OnEnable first, which resets presses and values, so each Exec starts
            // from the defaults.
            this.gameObject.SetActive( true );
            mbUICommonDirection dir = this.gameObject.GetComponent<mbUICommonDirection>();
            dir.startDirection( true, false, true );
            
            // One frame passes before the open sound plays and the checking loop starts.
            yield return null;

            TallaVio.AUSM.cSe.PlayOneShot( TallaVio.AUSM.eSeId.PUB_ui_window );
            while( true )
            {
                // Handled in priority order: arrows, add unit, add money, close, with one branch
                // per frame.
                if( m_PressArrowBtn != eUpDownBtn.None )
                {
                    UpdateValue( m_PressArrowBtn );
                    ResetButton();
                }
                else if( m_isPressAddUnitBtn )
                {
                    // Checking pauses here until the confirm dialog closes; presses made in the
                    // meantime are cleared by the ResetButton that follows.
                    yield return AddUnit( dlg );
                    ResetButton();
                }
                else if( m_isPressAddMoneyBtn )
                {
                    yield return AddMoney( dlg );
                    ResetButton();
                }                
                else if( m_isPressCloseBtn )
                {
                    ResetButton();
                    break;
                }

                yield return null;
            }
            
            // Closing mirrors the opening: start the closing direction, wait one frame, play the
            // close sound, and deactivate only once the direction has stopped.
            dir.startDirection( false, true, true );
            
            yield return null; // エフェクト処理を一回回してからしまう処理に入る

            TallaVio.AUSM.cSe.PlayOneShot( TallaVio.AUSM.eSeId.PUB_ui_close );
            while( dir.isRunDirection() )
            {
                yield return null;
            }
            
            this.gameObject.SetActive( false );
        }
    }
}
