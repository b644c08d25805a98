/*
 * Drives the title screen. Awake sets the starting visibility of the title, difficulty panel, data
 * reset and debug objects, and each frame Update pulses the yellow logo's alpha between 0 and 1,
 * taking m_Interval seconds per half cycle. The button handlers only raise boolean flags, which
 * are exposed through read-write properties for polling and resetting. SetDiffBtn and SetTitleDiff
 * configure the difficulty buttons and the title's difficulty mark. The fade keeps m_FadeTime as
 * elapsed time within the current half and m_IsFadeOut as its direction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace King.Title
{    
    //============================================================
    /**
     * @class mbUITitle
     * @brief 
     */
    //============================================================
    public class mbUITitle : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.UI.Image		        m_YellowTitleImg;							//!< アルファの変動する黄色いタイトルロゴ
        [SerializeField, Tooltip("tap the screen切替え周期")]
        float				                m_Interval;								    //!< tap the screen切替え周期
        [SerializeField]
        GameObject					        m_DataResetBtnObj;						    //!< データリセットボタンのオブジェクト
        [SerializeField]
        GameObject					        m_DebugBtnObj;							    //!< デバッグボタンのオブジェクト
        [SerializeField]
        GameObject[]				        m_DiffBtnObjs;                              //!< 難易度選択ボタン
        [SerializeField]
        public GameObject                   m_DiffParentObj;                            //!< 難易度選択ボタンの親
        [SerializeField]
        public GameObject                   m_TitleObj;                                 //!< タイトル周り
        [SerializeField]
        GameObject[]                        m_TitleDiffObjs;                            //!< タイトルの難易度マーク
        /// <summary>
        /// Seconds elapsed in the current fade half; reduced by m_Interval each time it passes it.
        /// </summary>
        float						m_FadeTime;									//!< Fade時間
        /// <summary>
        /// Fade direction: true while the alpha falls from 1 to 0, false while it rises from 0 to
        /// 1.
        /// </summary>
        bool						m_IsFadeOut = true;							//!< アウトするならt

        //============================================================
        // プロパティ定義
        //============================================================
        public bool 				PressNextSceneBtn                                           //!< 次のシーンに行くボタンを押したフラグ
        {
            // Set by OnPressScreen and cleared in Awake; nothing in this class clears it after a
            // press, so the setter is the way to reset it.
            get { return m_isPressNextSceneBtn; }
            set { m_isPressNextSceneBtn = value; }
        }
        bool m_isPressNextSceneBtn;

        public bool isPressDataResetBtn
        {
            get { return m_isPressDataResetBtn; }
            set { m_isPressDataResetBtn = value; }
        }
        bool m_isPressDataResetBtn;

        public bool isPressDebugBtn
        {
            get { return m_isPressDebugBtn; }
            set { m_isPressDebugBtn = value; }
        }
        bool m_isPressDebugBtn;

        public bool isPressEasyBtn
        {
            get { return m_isPressEasyBtn; }
            set { m_isPressEasyBtn = value; }
        }
        bool m_isPressEasyBtn;

        public bool isPressNormalBtn
        {
            get { return m_isPressNoramalBtn; }
            set { m_isPressNoramalBtn = value; }
        }
        bool m_isPressNoramalBtn;

        public bool isPressHardBtn
        {
            get { return m_isPressHardBtn; }
            set { m_isPressHardBtn = value; }
        }
        bool m_isPressHardBtn;

        //============================================================
        // 公開定義
        //============================================================
        /** @name Public Method
		*/
        ///@{
        public void SetDiffBtn(bool[] isOpen)
        {
            // isOpen is indexed in step with m_DiffBtnObjs, so it needs at least as many entries;
            // a null slot is skipped but still uses up its index. Every button is shown, and
            // isOpen only decides whether it is clickable.
            for (int i = 0; i < m_DiffBtnObjs.Length; ++i)
            {
                if (m_DiffBtnObjs[i] == null) continue;
                m_DiffBtnObjs[i].SetActive(true);
                m_DiffBtnObjs[i].GetComponent<Button>().interactable = isOpen[i];
            }
        }

        //------------------------------------------------------------
        /*!
		*	@brief		タイトルの難易度マーク設定
		*	@param[in]	(stageDiff)						ステージ難易度
		*/
        //------------------------------------------------------------
        public void SetTitleDiff(int stageDiff)
        {
            // Shows only the mark whose index equals stageDiff; an out-of-range value such as -1
            // hides every mark.
            for (int i = 0; i < m_TitleDiffObjs.Length; ++i)
            {
                if (m_TitleDiffObjs[i] == null) continue;
                m_TitleDiffObjs[i].SetActive(i == stageDiff); // 対応する要素だけ有効化。それ以外は無効化
            }
        }

        //============================================================
        // UnityEngine定義
        //============================================================
        void Awake()
        {
            // Awake runs before Start and the first frame, so the difficulty panel and the reset
            // and debug buttons begin hidden while the title shows.
            m_isPressNextSceneBtn = false;          // 次のシーンフラグ
            m_DiffParentObj.SetActive(false);      // 難易度タップ
            m_TitleObj.SetActive(true);             // タイトル
            m_DataResetBtnObj.SetActive(false);    // データリセットボタンを非表示
            m_DebugBtnObj.SetActive(false); // デバッグボタンを非表示
        }
        void Start () 
		{
			// Starting at the end of a fade-out makes the first Update overflow at once: with
			// interval 1 and a 0.016 frame, 1.016 wraps to 0.016 and the direction flips to
			// fade-in, so the pulse begins rising from near 0.
			m_FadeTime = m_Interval;
			m_IsFadeOut = true;
		}

		void Update () 
		{
			// The pulse runs every frame whatever the press flags hold.
			ChangeTapTheScreen();
                
		}


        //------------------------------------------------------------
        /*!
        *	@brief		Tap The ScreenのAlpha調整
        */
        //------------------------------------------------------------
        void ChangeTapTheScreen()
		{
			// Alpha is the elapsed fraction of the half, e.g. interval 2 and time 0.5 give 0.25
			// while fading in and 0.75 while fading out.
			if(!m_IsFadeOut)
			{
				// フェードイン
                m_FadeTime +=Time.deltaTime;
				// On the frame a half ends, time wraps and the direction flips without setting a
				// color, so the previous alpha is held one more frame.
				if(m_FadeTime > m_Interval )
				{
					// Subtracting rather than zeroing keeps the overshoot, e.g. interval 1 and
					// time 1.03 become 0.03, so the period does not drift with frame timing.
					m_FadeTime -= m_Interval;
					m_IsFadeOut = true;
				}
				else
				{
					float a = m_FadeTime/m_Interval;
                    m_YellowTitleImg.color = new Color(1.0f, 1.0f, 1.0f, a) ;
				}
			}
			else
			{
				// フェードアウト
				m_FadeTime +=Time.deltaTime;
				if(m_FadeTime > m_Interval )
				{
					m_FadeTime -= m_Interval;
					m_IsFadeOut = false;
				}
				else
				{
					float a = 1.0f - m_FadeTime/m_Interval;
                    m_YellowTitleImg.color = new Color(1.0f, 1.0f, 1.0f, a);
				}
			}
		}
        #region 画面がタップされたイベント
        //------------------------------------------------------------
        /*!
		*	@brief		タップ時にフラグを立てる。
		*/
        //------------------------------------------------------------
        public void　OnPressScreen()
        {
            // フラグを立てる
            m_isPressNextSceneBtn = true;
        }
        #endregion

        #region データリセットボタンタップ関数
        //------------------------------------------------------------
        /*!
		*	@brief		データリセットボタンタップ時にフラグを立てる。
		*/
        //------------------------------------------------------------
        public void OnPressDataReset()
        {
            // フラグを立てる
            m_isPressDataResetBtn = true;
        }
        #endregion

        #region デバッグボタンタップ関数
        //------------------------------------------------------------
        /*!
		*	@brief		デバッグボタンタップ時にフラグを立てる。
		*/
        //------------------------------------------------------------
        public void OnPressDebug()
        {
            // フラグを立てる
            m_isPressDebugBtn = true;
        }
        #endregion

        #region Easyボタンタップ関数
        //------------------------------------------------------------
        /*!
		*	@brief		Easyボタンタップ時にフラグを立てる。
		*/
        //------------------------------------------------------------
        public void OnPressEasy()
        {
            // フラグを立てる
            m_isPressEasyBtn = true;
        }
        #endregion

        #region Normalボタンタップ関数
        //------------------------------------------------------------
        /*!
		*	@brief		Normalボタンタップ時にフラグを立てる。
		*/
        //------------------------------------------------------------
        public void OnPressNormal()
        {
            // フラグを立てる
            m_isPressNoramalBtn = true;
        }
        #endregion

        #region Hardボタンタップ関数
        //------------------------------------------------------------
        /*!
		*	@brief		Hardボタンタップ時にフラグを立てる。
		*/
        //------------------------------------------------------------
        public void OnPressHard()
        {
            // フラグを立てる
            m_isPressHardBtn = true;
        }
        #endregion
    }
}
