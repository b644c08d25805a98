/*
 * Represents one unit cell, used in the list grid, in party slots and in the detail popup. SetUnit
 * fills the thumbnail, level, name, job icon, and reward and revival buttons from a cUnit, or
 * hides them for an empty slot. When m_IsSetInfo is set, it also writes stats, equipment, hobby,
 * skill, cost and money. Button handlers set flags that are read through properties, and
 * ResetButton clears all of them except the reward flag. SetPopUpInfo turns the cell into a
 * view-only detail display by hiding its buttons and disabling the thumbnail hit.
 */
using UnityEngine;
using UnityEngine.UI;
using King.Common;

namespace King.Home {
    /// <summary>
    /// ユニット選択画面のUI(アイテム毎)
    /// </summary>
	public class mbUIHomeUnitListItem : MonoBehaviour {
		const int THUMB_SPRITE_MAX = 6;

        public bool m_IsSetInfo = true;             // MEMO:Infoをセットし無くてよい時はfalseにしてあります。

        public GameObject m_InfoImgObj;     // ポップアップにて使用。
        public GameObject m_InfoTextObj;    // ポップアップにて使用。

        public Image m_ThumbImg;            // キャラ画像

        public Image m_ThumbBlack;          // キャラ画像(黒塗り)
		public Button m_ThumbBtn;

        public GameObject m_LvRoot;         
        public Text m_LvTxt;                // レベル text

        public GameObject m_RevivalBtnObj;
        public Text m_NameTxt;              // 名前 text
        public Text m_JobTxt;               // 職業 text
        public Text m_AtkTxt;               // 腕力 text
        public Text m_INTTxt;               // 知力 text
        public Text m_HPTxt;                // 体力 text
        public Text m_WeaponTxt;            // 武器 text
        public Text m_ArmorTxt;             // 防具 text
        public Text m_HobbyTxt;             // 趣味 text
        public Text m_SkillTxt;             // 特技 text
        public Text m_MoneyTxt;             // 所持金 text
        public Text m_CostTxt;              // 雇用費 text

        public Button m_RewardBtn;          // 働きに応じた給料を支払うボタン

        /// <summary>
        /// Indexed by unit.GetThumbSpriteNum(), which must be a valid index into this array.
        /// </summary>
        public Sprite[] m_ThumbSpriteList = new Sprite[THUMB_SPRITE_MAX];
        /// <summary>
        /// Indexed by (int)unit.Job, so its order must match eUnitJob.
        /// </summary>
        public Sprite[] m_JobSpriteList = new Sprite[(int)eUnitJob.Max];
        public Image m_JobImg;

        cUnit m_Unit;
		public cUnit Unit { get { return m_Unit; } }

		bool m_isPressRemoveBtn = false;    // ユニットのクビにするボタンを押したかどうか
		public bool isPressRemoveBtn {
			set { m_isPressRemoveBtn = value; } get { return m_isPressRemoveBtn; }
		}

		bool m_isPressRevivalBtn = false;   // ユニットのお見舞いをしたいかどうか
		public bool isPressRevivalBtn {
			set { m_isPressRevivalBtn = value; }get { return m_isPressRevivalBtn; }
		}

		bool m_isPressThumbBtn = false;     // ユニットのThumbボタンを押したかどうか
		public bool isPressThumbBtn {
			set{ m_isPressThumbBtn = value;	}get { return m_isPressThumbBtn; }
		}

		bool m_isLongPressThumbBtn = false; // ユニットのThumbボタンを長押ししたかどうか
		public bool isLongPressThumbBtn {
			set{ m_isLongPressThumbBtn = value;	}get { return m_isLongPressThumbBtn; }
		}

		bool m_isPressRewardBtn = false;    // 報酬ボタンを押したかどうか
        public bool isPressRewardBtn
        {
            get { return m_isPressRewardBtn; }
            set { m_isPressRewardBtn = value; }
        }

        void Awake() {
			ResetButton();
		}


		// Use this for initialization
		void Start () {
		}
		
		
		// Update is called once per frame
		void Update () {
		
		}

        /// <summary>
        /// 削除ボタン押下
        /// </summary>
		public void OnPressRemove() {
			m_isPressRemoveBtn = true;
		}
        /// <summary>
        /// 復活ボタン押下
        /// </summary>
		public void OnPressRevival() {
			m_isPressRevivalBtn = true;
		}
        /// <summary>
        /// 画像ボタン押下
        /// </summary>
		public void OnPressThumb() {
			m_isPressThumbBtn = true;
		}

        /// <summary>
        /// 画像ボタン長押下
        /// </summary>
		public void OnLongPressThumb() {
			m_isLongPressThumbBtn = true;
		}
        /// <summary>
        /// 報酬が支払われるボタン
        /// </summary>
        public void OnClick_Reward()
        {
            m_isPressRewardBtn = true;
        }

        /// <summary>
        /// 報酬が支払われるボタンの表示を設定する
        /// </summary>
        /// @param[in]	isInteractable		このボタンが有効かどうか
        public void SetRewardInteractable(bool isInteractable)
        {
            // The button is shown exactly when the stored unit is alive, so SetUnit must have
            // stored a non-null unit first.
            m_RewardBtn.gameObject.SetActive(!m_Unit.isDead);
        }

        /// <summary>
        /// 持ち金の表示を設定する
        /// </summary>
        /// @param[in]	value		表示する値。省略された場合はユニットの値を使用する
        public void SetDisplayMoney(int value = -1)
        {
            // A negative value means the stored unit's money is used. For example,
            // SetDisplayMoney() for a unit holding 350 shows 350G, and SetDisplayMoney(0) shows
            // 0G.
            if (value < 0)
            {
                value = m_Unit.Money;
            }
            m_MoneyTxt.text = string.Format("{0}G", value);
        }

        /// <summary>
        /// ボタン押下フラグのReset
        /// </summary>
		public void ResetButton() {
			// The reward flag is not cleared here; it is reset through isPressRewardBtn.
			m_isPressRemoveBtn = false;
			m_isPressRevivalBtn = false;
			m_isPressThumbBtn = false;
			m_isLongPressThumbBtn = false;
		}

        /// <summary>
        /// ユニットの設定
        /// </summary>
		public void SetUnit( cUnit unit, bool party_phase = false ) {

			m_Unit = unit;

			// Empty slot: the thumbnail, level, revival button, name, job icon and reward button
			// are hidden or cleared. The early return also skips SetThumbBlack, which needs a
			// unit.
			if (unit == null) {
				m_ThumbImg.gameObject.SetActive (false);
				m_LvRoot.SetActive (false);

				if (m_RevivalBtnObj != null) {
					m_RevivalBtnObj.SetActive (false);
				}

				if (m_NameTxt != null) {
					m_NameTxt.text = string.Empty;
				}

				if (m_JobImg != null) {
					m_JobImg.gameObject.SetActive (false);
				}
                if (m_RewardBtn.gameObject != null)
                {
                    m_RewardBtn.gameObject.SetActive(false);
                }
                return;
			}
			
			m_ThumbImg.gameObject.SetActive (true);
			m_LvRoot.SetActive (true);

			// Dead units are tinted red. Below, the revival button shows only for dead units and
			// the reward button only for living ones.
			m_ThumbImg.sprite = m_ThumbSpriteList [unit.GetThumbSpriteNum ()];
			m_ThumbImg.color = unit.isDead ? Color.red : Color.white;

			m_LvTxt.text = "Lv" + unit.Level;

			if (m_RevivalBtnObj != null) {
				m_RevivalBtnObj.SetActive (unit.isDead);
			}

			if (m_NameTxt != null) {
				m_NameTxt.text = unit.Name;
			}

			if (m_JobImg != null) {
				m_JobImg.gameObject.SetActive (true);
				m_JobImg.sprite = m_JobSpriteList [(int)unit.Job];
			}
            
            if (m_RewardBtn.gameObject != null)
            {
                m_RewardBtn.gameObject.SetActive(!unit.isDead);
            }

            // Skipped when m_IsSetInfo is false; when it is true, every Text used here must be
            // assigned.
            if (m_IsSetInfo) {
				mbParamManager param = mbGameManager.getInstance().ParamManager;
				m_JobTxt.text = unit.JobName;
				m_AtkTxt.text = string.Format("腕力 {0}", unit.FixdATK);
				m_INTTxt.text = string.Format("知力 {0}", unit.FixdINT);
                m_HPTxt.text = string.Format("体力 {0}", unit.FixdHP);
                // The weapon value is EquipATK when positive, otherwise EquipINT. It is padded by
                // GetEquipNumText and inserted into the localized HomeEquipRedNumText template.
                m_WeaponTxt.text = string.Format("{0} {1}", unit.WeaponName, string.Format(param.GetLocalizeText("HomeEquipRedNumText"), "  " + GetEquipNumText( unit.EquipATK > 0 ? unit.EquipATK : unit.EquipINT ) ));
                m_ArmorTxt.text = string.Format("{0} {1}", unit.ArmorName, string.Format(param.GetLocalizeText("HomeEquipBlueNumText"), "  " + GetEquipNumText(unit.EquipHP)));
                m_HobbyTxt.text = string.Format("趣味：{0}{1}", unit.Hobby, GetCorrectionNumText(unit.HobbyState));
				m_SkillTxt.text = string.Format("特技：{0}{1}", unit.Skill, GetCorrectionNumText(unit.SkillState));
				m_CostTxt.text = unit.CombatCost () + "G";
                SetDisplayMoney(unit.Money);
			}
			
			// Called last because SetThumbBlack reads m_Unit, which was stored above.
			SetThumbBlack( party_phase );
		}

		// パラメータを３桁表記の文字列にする
		private string GetEquipNumText( int num )
		{
			// Left-pads to a three-digit column: 7 gets four spaces, 42 gets two, and 150 gets
			// none. Negative numbers take the first branch.
			if (num < 10) {
				return string.Format( "    {0}", num );
			}
			else if (num < 100) {
				return string.Format( "  {0}", num );
			}
			return string.Format ("{0}", num);
		}

		// 補正値の文字列取得
		private string GetCorrectionNumText( cHobbySkill state )
		{
			string tmp = string.Empty;
			// Only the first matching bonus is shown, checked in the order attack, intelligence,
			// HP, speed, agility; agility counts only when negative. For example, _atk 0 and _int
			// 5 show the intelligence label with a padded 5. No bonus returns an empty string.
			if (state._atk > 0) {
				tmp = string.Format( "腕+{0}", GetEquipNumText( state._atk ) );
			}
			else if (state._int > 0) {
				tmp = string.Format( "知+{0}", GetEquipNumText( state._int ) );
			}
			else if (state._hp > 0) {
				tmp = string.Format( "体+{0}", GetEquipNumText( state._hp ) );
			}
			else if (state._spd > 0) {
				tmp = string.Format( "走力UP" );
			}
			else if (state._agl < 0) {
				tmp = string.Format( "攻速UP" );
			}
			else {
				return string.Empty;
			}
			// 色をつける
			return string.Format( " (<color=#FFDD00FF>{0}</color>)", tmp );
		}

		public void SetActiveInfo(bool is_active, bool isAnim = false)
		{
			if (m_IsSetInfo) {

				// Without animation, or when the info image is not active in the hierarchy,
				// visibility changes at once. Any CanvasGroup alpha is forced to 1 or 0 so it
				// matches that visibility.
				if (isAnim == false || m_InfoImgObj.activeInHierarchy == false) {
					m_InfoImgObj.SetActive (is_active);
					m_InfoTextObj.SetActive (is_active);

					// CanvasGroupを操作していたら解除しておく
					CanvasGroup img_canvas = m_InfoImgObj.GetComponent<CanvasGroup> ();
					CanvasGroup txt_canvas = m_InfoTextObj.GetComponent<CanvasGroup> ();

					if (img_canvas != null) {
						img_canvas.alpha = is_active ? 1 : 0;
					}
					if (txt_canvas != null) {
						txt_canvas.alpha = is_active ? 1 : 0;
					}

				} else {
					// Both objects are activated so the image's direction can run; it then plays
					// show when is_active is true and hide otherwise.
					m_InfoImgObj.SetActive (true);
					m_InfoTextObj.SetActive (true);
					m_InfoImgObj.GetComponent<mbUICommonDirection> ().startDirection (is_active, is_active == false, true);
				}
			}
		}

		public void SetThumbBlack(bool is_active)
		{
			if (m_ThumbBlack != null) {
				m_ThumbBlack.sprite = m_ThumbSpriteList[ m_Unit.GetThumbSpriteNum() ];
				
				// The overlay shows only in party phase for a unit that belongs to a party; a
				// PartyIndex of -1 means it belongs to none.
				m_ThumbBlack.gameObject.SetActive (is_active && m_Unit.PartyIndex != -1);
			}
		}

		public void SetPopUpInfo( cUnit unit = null)
		{
			//左側にあるコンポーネントを無効にします
			Button[] buttons = m_InfoImgObj.GetComponentsInChildren<Button> ();
			// GetComponentsInChildren without true returns only active buttons, so every active
			// Button under m_InfoImgObj is deactivated.
			foreach (Button button in buttons) {
				button.gameObject.SetActive (false);
			}

			//サムネイルの当たり判定も無効にします
			m_ThumbBtn.enabled = false;

			// With null, only the disabling above happens and the current display is kept.
			if (unit == null) {
				return;
			}

			// Unlike SetUnit, this path does not store the unit or tint dead units, and it writes
			// the detail texts whatever m_IsSetInfo is.
			m_ThumbImg.gameObject.SetActive (true);


			//画像選択
            if (m_JobImg != null)
            {
                m_JobImg.gameObject.SetActive(true);
                m_JobImg.sprite = m_JobSpriteList[(int)unit.Job];
            }

            m_LvRoot.SetActive (true);
			
			m_ThumbImg.sprite = m_ThumbSpriteList [ unit.GetThumbSpriteNum() ];
			
			m_LvTxt.text = "Lv" + unit.Level;
			
			m_NameTxt.text = unit.Name;
			m_JobTxt.text = unit.JobName;

			mbParamManager param = mbGameManager.getInstance().ParamManager;
			
			m_AtkTxt.text = string.Format ("腕力 {0}", unit.FixdATK);
			m_INTTxt.text = string.Format ("知力 {0}", unit.FixdINT);
			m_HPTxt.text = string.Format ("体力 {0}", unit.FixdHP);
			m_WeaponTxt.text = string.Format("{0} {1}", unit.WeaponName, string.Format( param.GetLocalizeText("HomeEquipRedNumText"), "  " + GetEquipNumText( unit.EquipATK > 0 ? unit.EquipATK : unit.EquipINT ) ) );
			m_ArmorTxt.text = string.Format("{0} {1}", unit.ArmorName, string.Format( param.GetLocalizeText("HomeEquipBlueNumText"), "  " + GetEquipNumText( unit.EquipHP ) )) ;
			m_HobbyTxt.text = string.Format("趣味：{0}{1}", unit.Hobby, GetCorrectionNumText( unit.HobbyState ));
			m_SkillTxt.text = string.Format("特技：{0}{1}", unit.Skill, GetCorrectionNumText( unit.SkillState ));
			m_CostTxt.text = unit.CombatCost () + "G";
            SetDisplayMoney(unit.Money);
            
        }

		public void SetScrollRect(ScrollRect scroll_rect)
		{
			// Requires an mbUIListItemRoot on the same object, which receives the scroll rect's
			// RectTransform.
			mbUIListItemRoot root = GetComponent<mbUIListItemRoot>();
			root.ScrollRect = scroll_rect.GetComponent<RectTransform> ();
		}
	}

}	// King.Home
