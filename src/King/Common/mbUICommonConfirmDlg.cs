/*
 * Shows a modal message box that a caller runs as a coroutine through Exec, either with Yes and No
 * buttons or with a single OK button. Exec sets the text and buttons, activates the object (which
 * runs OnEnable and starts the opening direction) and then checks, once per frame, the press flags
 * that the public button handlers set. Escape counts as No or OK, but only after the direction has
 * stopped running. When a press is seen, the result goes into isSelectYes, the flags are cleared,
 * the closing direction plays to its end and the object is deactivated.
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
    public class mbUICommonConfirmDlg : MonoBehaviour
    {
        public GameObject m_YesBtnRoot; // はいボタン
        public GameObject m_NoBtnRoot;  // いいえボタン
        public GameObject m_OKBtnRoot;  // ＯＫボタン
        public Text       m_Text;       // テキスト
        
        private bool m_isPressOK;   // ＯＫボタンが押されたか
        private bool m_isPressYes;  // はいボタンが押されたか
        private bool m_isPressNo;   // いいえボタンが押されたか
        private bool m_isSelectYes; // はいが選択されているか
        private bool m_isYesNoMode; // はいいえモードか

        /// <summary>
        /// Result of the last Exec: true only when Yes ended it; OK, No and Escape all leave it
        /// false. Read it after the Exec coroutine has finished.
        /// </summary>
        public bool  isSelectYes { get { return m_isSelectYes; } }
        
        
        //------------------------------------------------------------------
        // 初期化される度に呼ばれる
        //------------------------------------------------------------------
        void Awake()
        {
            m_isSelectYes = false;
            m_isPressOK   = false;
            m_isPressYes  = false;
            m_isPressNo   = false;
        }    

        
        //------------------------------------------------------------------
        // オブジェクトが有効になった時
        //------------------------------------------------------------------
        void OnEnable()
        {
            // Expects an mbUICommonDirection on the same object; when Exec activates an inactive
            // dialog, this starts the opening direction.
            mbUICommonDirection dir = this.gameObject.GetComponent<mbUICommonDirection>();
            dir.startDirection( true, false, true );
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
        // ＯＫボタンが押された時
        //------------------------------------------------------------------
        public void OnPressOK()
        {
            m_isPressOK = true;
        }


        //------------------------------------------------------------------
        // はいボタンが押された時
        //------------------------------------------------------------------
        public void OnPressYes()
        {
            m_isPressYes = true;
        }


        //------------------------------------------------------------------
        // いいえボタンが押された時
        //------------------------------------------------------------------
        public void OnPressNo()
        {
            m_isPressNo = true;
        }
        
        
        //------------------------------------------------------------------
        // テキストをセットする
        //------------------------------------------------------------------
        void SetText( string str )
        {
            m_Text.text = str;
        }


        //------------------------------------------------------------------
        // ボタンをモードに合わせてセットする
        //------------------------------------------------------------------
        void SetMode()
        {
            // Exactly one layout is visible: both the Yes and No roots, or the OK root alone.
            m_YesBtnRoot.SetActive( m_isYesNoMode );
            m_NoBtnRoot.SetActive( m_isYesNoMode );
            m_OKBtnRoot.SetActive( !m_isYesNoMode );
        }                                    


        //------------------------------------------------------------------
        // メインループ
        //------------------------------------------------------------------
        public IEnumerator Exec( bool is_yesno, string str )
        {
            m_isYesNoMode = is_yesno;
            SetMode();
            SetText( str );

            // SetMode and SetText run before activation, so the first frame shown already has the
            // right buttons and text.
            this.gameObject.SetActive( true );
            TallaVio.AUSM.cSe.PlayOneShot( TallaVio.AUSM.eSeId.PUB_ui_window );
            while( true )
            {
                // エスケープキーが押された
                if( Input.GetKeyDown( KeyCode.Escape ) && !this.gameObject.GetComponent<mbUICommonDirection>().isRunDirection() )
                {
                    if( m_isYesNoMode )
                    {
                        m_isPressNo = true;
                    }
                    else
                    {
                        m_isPressOK = true;
                    }
                }
                
                // Checked in the order OK, Yes, No; if several flags are set in the same frame,
                // the first match decides the result.
                if( m_isPressOK )
                {
                    m_isSelectYes = false;
                    break;
                }

                if( m_isPressYes )
                {
                    m_isSelectYes = true;
                    break;
                }

                if( m_isPressNo )
                {
                    m_isSelectYes = false;
                    break;
                }

                // Waits one frame between checks so that button callbacks and key input can
                // arrive.
                yield return null;
            }

            // Cleared here so the next Exec on this object does not end at once on an old press.
            m_isPressOK  = false;
            m_isPressYes = false;
            m_isPressNo  = false;

            mbUICommonDirection dir = this.gameObject.GetComponent<mbUICommonDirection>();
            dir.startDirection( false, true, true );
            
            yield return null; // エフェクト処理を一回回してからしまう処理に入る

            TallaVio.AUSM.cSe.PlayOneShot( TallaVio.AUSM.eSeId.PUB_ui_close );
            // Deactivates only after the closing direction stops, so it plays in full.
            while( dir.isRunDirection() )
            {
                yield return null;
            }
            
            this.gameObject.SetActive( false );
        }
    }
}
