/*
 * Shows one castle slot on the world map. It loads the castle's battle point by m_PointID and
 * shows a flag and number for the party paired with it. Presses are latched and read by state, the
 * same way the party slot reads them, and Update blinks the enemy image while PlaySelectAnim has
 * turned blinking on.
 */
using UnityEngine;
using UnityEngine.UI;
using King.Common;

namespace King.Home
{
    public class mbUIHomeWorldPoint : MonoBehaviour
    {
        /// <summary>
        /// Each half of the blink lasts this long, so a full fade-out and fade-in takes about 0.32
        /// seconds.
        /// </summary>
        private const float ANIM_DURATION = 0.16f;

        public uint m_PointID;                                      //!< 城ID
        public GameObject m_UnitRoot;                               //!< プレイヤー表示ルート
        public Image m_EnemyImage;                                  //!< エネミー表示イメージ
        public GameObject m_EnemyRedBGRoot;                         //!< エネミー背景状部分ルート
        public GameObject m_CheckRoot;                              //!< 選択中チェックルート
        public Image m_FlagImg;                                     //!< 旗
        public Text m_CheckNumText;                                 //!< 選択されている時の番号テキスト
        public Button m_Button;                                     //!< ボタン
        public Text m_NameText;                                     //!< 城名

        /// <summary>
        /// Indexed by the paired party's ID.
        /// </summary>
        [SerializeField]
        private Sprite[] m_FlagSpriteList = new Sprite[cUnitParty.PARTY_MAX];          //!< フラッグ画像リスト

        private cBattlePoint m_BattlePoint;                         //!< バトルポインｔ
        private bool m_isPlayAnim = false;                          //!< アニメ再生するか
        private bool m_FadeIn = false;                              //!< フェードインアニメ
        private float m_Time = 0.0f;                                //!< 経過時間
        private float m_AnimAlpha = 1.0f;                           //!< アニメ色
        private int m_SelectNum = -1;                               //!< 何番目に決定されているか
        /// <summary>
        /// Chooses the flag sprite and number text. In Decide, the Boss value means the stored ID
        /// is kept.
        /// </summary>
        uint m_CombatPartyId = (uint)eUnitPartyType.Boss;           //!< 今攻める予定のパーティID
        private bool m_isSelectNow = false;                         //!< 現在選択
        private bool m_isPressBtn = false;                          //!< ボタンが押されているか

        /// <summary>
        /// バトルポイント
        /// </summary>
        public cBattlePoint BattlePoint
        {
            get { return m_BattlePoint; }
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

        private void Awake()
        {
            this.ResetButton();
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
                    if( m_Time <= ANIM_DURATION ) 
                    {
                        m_AnimAlpha = Mathf.Lerp( 0.0f, 1.0f, m_Time / ANIM_DURATION );
                        m_EnemyImage.color = new Color( m_EnemyImage.color.r, m_EnemyImage.color.g, m_EnemyImage.color.b, m_AnimAlpha );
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
                        m_EnemyImage.color = new Color( m_EnemyImage.color.r, m_EnemyImage.color.g, m_EnemyImage.color.b, m_AnimAlpha );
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
        /// 一度リセットして、バトルポイント情報をセットします。
        /// </summary>
        public void SetBattlePoint()
        {
            mbParamManager param_mng = mbGameManager.getInstance().ParamManager;

            // m_PointID must already hold its final ID, because the world screen rewrites it
            // before calling this method.
            m_BattlePoint = param_mng.GetBattlePoint(m_PointID);
            // A player-owned castle shows the unit root; an enemy castle shows the enemy image and
            // red background.
            m_UnitRoot.SetActive(m_BattlePoint.Team == eTeam.Player);
            m_EnemyImage.gameObject.SetActive(m_BattlePoint.Team == eTeam.Enemy);
            m_EnemyRedBGRoot.SetActive(m_BattlePoint.Team == eTeam.Enemy);
            m_CheckRoot.SetActive(false);
            m_FlagImg.gameObject.SetActive(false);
            // The button is enabled only for points that can be fought.
            m_Button.interactable = m_BattlePoint.isPossibleCombat();

            // The name key is built from the ID, so ID 12 looks up "BattlePointName_12".
            m_NameText.text = param_mng.GetLocalizeText("BattlePointName_" + m_BattlePoint.ID );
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
        /// 城の編成に決定した時
        /// </summary>
        public void Decide(int num, uint party_id = (uint)eUnitPartyType.Boss )
        {
            m_isSelectNow = false;
            m_CheckRoot.SetActive(false);
            m_SelectNum = num;
            // With the Boss default, the stored ID and number text stay as they are, which lets
            // renumbering keep the attacking party. For example, party ID 2 shows "3" and uses
            // flag sprite 2.
            if( party_id != (uint)eUnitPartyType.Boss )
            {
                m_CombatPartyId = party_id;
                m_CheckNumText.text = (m_CombatPartyId+1).ToString();
            }
            m_FlagImg.gameObject.SetActive( true );
            m_FlagImg.sprite = m_FlagSpriteList[ m_CombatPartyId ];
        }

        /// <summary>
        /// 城の編成キャンセルした時
        /// </summary>
        public void Cancel()
        {
            m_isSelectNow = false;
            m_CheckRoot.SetActive(false);
            m_SelectNum = -1;
            m_FlagImg.gameObject.SetActive( false );
        }

        /// <summary>
        /// リセットします。
        /// </summary>
        public void Refresh()
        {
            this.ResetButton();
            // The battle point is cleared, so SetBattlePoint must run again before PlaySelectAnim,
            // which reads it.
            m_BattlePoint = null;
            m_isSelectNow = false;
            m_SelectNum = -1;
        }

        /// <summary>
        /// 選択アニメをさせます。
        /// </summary>
        public void PlaySelectAnim(bool is_play)
        {
            // Only unpaired castles that can be fought blink, and alpha is reset to opaque in
            // every case.
            m_isPlayAnim = is_play && m_BattlePoint.isPossibleCombat() && m_SelectNum == -1;
            m_Time = 0.0f;
            m_FadeIn = false;

            m_EnemyImage.color = new Color( m_EnemyImage.color.r, m_EnemyImage.color.g, m_EnemyImage.color.b, 1.0f );
        }
    }
}
