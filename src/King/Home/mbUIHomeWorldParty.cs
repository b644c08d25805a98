/*
 * Shows one player party slot on the world map and tracks its pairing state. A press is latched in
 * m_isPressBtn and read through three properties that read it by state: free, pending, or paired.
 * The world screen moves the slot between these states with SelectNow, Decide and Cancel, and
 * Update blinks the icon while PlaySelectAnim has turned blinking on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace King.Home
{
    public class mbUIHomeWorldParty : MonoBehaviour
    {
        /// <summary>
        /// Length of each half of the blink. The icon fades out over this time and then back in, so
        /// one full cycle takes about 0.36 seconds.
        /// </summary>
        private const float ANIM_DURATION = 0.18f;

        public Image m_IconImage;                                       //!< ユニット隊アイコンイメージ
        public GameObject m_CheckRoot;                                  //!< 選択中チェックルート
        public Text m_CheckNumText;                                     //!< 選択されている時の番号テキスト
        public Image m_CheckNumBgImg;                                   //!< 選択されている時の番号背景イメージ
        public Button m_Button;                                         //!< ボタン
        public GameObject m_UnitLvObj;                                  //!< ユニットレベル全体ルート

        /// <summary>
        /// Must have MEMBER_MAX entries, because SetUnitParty fills each index.
        /// </summary>
        public mbUIHomeWorldUnit[] m_UIHomeWorldUnitList = new mbUIHomeWorldUnit[King.Common.cUnitParty.MEMBER_MAX]; //!< ユニットアイコンリスト

        private King.Common.cUnitParty m_UnitParty;                     //!< パーティ
        private bool m_isPlayAnim = false;                              //!< アニメ再生するか
        private bool m_FadeIn = false;                                  //!< フェードインアニメ
        private float m_Time = 0.0f;                                    //!< 経過時間
        private float m_AnimAlpha = 1.0f;                               //!< アニメ色
        /// <summary>
        /// Number of the pair this party belongs to, or -1 when unpaired.
        /// </summary>
        private int m_SelectNum = -1;
        private bool m_isSelectNow = false;
        private bool m_isPressBtn = false;

        /// <summary>
        /// ユニットパーティ
        /// </summary>
        public King.Common.cUnitParty UnitParty
        {
            get { return m_UnitParty; }
        }

        /// <summary>
        /// 何番目に決定されているか
        /// </summary>
        public int SelectNum
        {
            get { return m_SelectNum; }
        }

        /// <summary>
        /// 選択キャンセルボタンが押されたか
        /// </summary>
        public bool PressCancelSelectBtn
        {
            // For a latched press, at most one of the three press properties is true.
            get { return m_isPressBtn && m_isSelectNow && m_SelectNum == -1; }
        }

        /// <summary>
        /// 決定キャンセルボタンが押されたか
        /// </summary>
        public bool PressCancelDecideBtn
        {
            get { return m_isPressBtn && !m_isSelectNow && m_SelectNum != -1; }
        }

        /// <summary>
        /// 選択ボタンが押されたか
        /// </summary>
        public bool PressSelectBtn
        {
            get { return m_isPressBtn && !m_isSelectNow && m_SelectNum == -1; }
        }

        /// <summary>
        /// ボタン状態をリセットします。
        /// </summary>
        public void ResetButton()
        {
            m_isPressBtn = false;
        }

        private void Start()
        {
        }
        private void Update()
        {
            //ボタンアニメ
            if( m_isPlayAnim )
            {
                if( m_FadeIn )
                {
                    // When m_Time passes the duration, the phase flips and the timer restarts.
                    // Alpha goes from 1 down first, because PlaySelectAnim leaves m_FadeIn false;
                    // 0.09 s into a fade-out gives alpha 0.5.
                    if( m_Time <= ANIM_DURATION ) 
                    {
                        m_AnimAlpha = Mathf.Lerp( 0.0f, 1.0f, m_Time / ANIM_DURATION );
                        m_IconImage.color = new Color( m_IconImage.color.r, m_IconImage.color.g, m_IconImage.color.b, m_AnimAlpha );
                        m_Time += Time.deltaTime; 
                    }
                    else
                    {
                        m_Time = 0.0f;
                        m_FadeIn = false;
                    }
                }
                else
                {
                    if( m_Time <= ANIM_DURATION ) 
                    {
                        m_AnimAlpha = Mathf.Lerp( 1.0f, 0.0f, m_Time / ANIM_DURATION );
                        m_IconImage.color = new Color( m_IconImage.color.r, m_IconImage.color.g, m_IconImage.color.b, m_AnimAlpha );
                        m_Time += Time.deltaTime; 
                    }
                    else
                    {
                        m_Time = 0.0f;
                        m_FadeIn = true;
                    }
                }
            }
        }
        public void OnPress()
        {
            m_isPressBtn = true;
        }

        /// <summary>
        /// 選択中状態にします。
        /// </summary>
        public void SelectNow(bool is_select)
        {
            m_CheckRoot.SetActive(is_select);
            m_isSelectNow = is_select;
        }

        /// <summary>
        /// ユニット編成をセットします。
        /// </summary>
        /// <param name="party"></param>
        public void SetUnitParty(King.Common.cUnitParty party)
        {
            m_UnitParty = party;

            // A party that cannot fight gets a disabled button and a gray number.
            m_Button.interactable = m_UnitParty.isPossibleCombat();
            m_CheckNumText.color = m_UnitParty.isPossibleCombat() ? Color.white : Color.gray;
            m_CheckNumBgImg.color = m_UnitParty.isPossibleCombat() ? Color.white : Color.gray;
            m_CheckRoot.SetActive(false);

            for (int i = 0; i < King.Common.cUnitParty.MEMBER_MAX; i++)
            {
                m_UIHomeWorldUnitList[i].SetUnit(m_UnitParty.m_UnitList[i]);
            }

            m_UnitLvObj.SetActive( m_UnitParty.GetUnitCount() > 0 );

            // Shows the ID counting from one, so ID 0 displays "1".
            m_CheckNumText.text = (m_UnitParty.ID + 1).ToString();

        }

        /// <summary>
        /// 城の編成に決定した時
        /// </summary>
        public void Decide(int num)
        {
            m_isSelectNow = false;
            m_CheckRoot.SetActive(false);
            m_SelectNum = num;
        }

        /// <summary>
        /// 城の編成キャンセルした時
        /// </summary>
        public void Cancel()
        {
            m_isSelectNow = false;
            m_CheckRoot.SetActive(false);
            m_SelectNum = -1;
        }

        /// <summary>
        /// リセットします。
        /// </summary>
        public void Refresh()
        {
            this.ResetButton();
            // The party is cleared, so SetUnitParty must run again before PlaySelectAnim, which
            // reads it.
            m_UnitParty = null;
            m_isSelectNow = false;
            m_SelectNum = -1;
        }

        /// <summary>
        /// 選択アニメをさせます。
        /// </summary>
        public void PlaySelectAnim(bool is_play)
        {
            m_FadeIn = false;
            // Alpha is reset to opaque every time, so stopping the blink never leaves the icon
            // faded.
            m_Time = 0.0f;
            m_AnimAlpha = 1.0f;
            m_IconImage.color = new Color( m_IconImage.color.r, m_IconImage.color.g, m_IconImage.color.b, 1.0f );
            // Only free parties that can fight blink.
            m_isPlayAnim = is_play && m_UnitParty.isPossibleCombat() && m_SelectNum == -1;
        }
    }
}
