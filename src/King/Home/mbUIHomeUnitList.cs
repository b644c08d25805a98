/*
 * Controls the home screen's unit list and party layouts. It parents the list items and party
 * thumbnails into their roots, and it fills in party members, job icons, total party cost and the
 * unit count. Button handlers only set flags or a tab index. These are read through properties,
 * and ResetButton clears the navigation ones. SetPhase positions the scroll view and starts show
 * or hide directions, choosing animator bools by whether the screen was first entered in the list
 * phase. SetPartyThumbItems must run before SetUpThumb, and SetUnitPopUp before UpdatePopUp.
 */
using UnityEngine;
using UnityEngine.UI;
using King.Common;

namespace King.Home {
    /// <summary>
    /// ユニット選択画面のUI
    /// </summary>
	public class mbUIHomeUnitList : MonoBehaviour {
        const int LISTPOS_X_LIST = 50;
        const int LISTPOS_X_PARTY = 634;

        public Text m_MoneyText;        // 所持金表示テキスト
        public Text m_UnitCountTxt;          //人数表示作成

        /// <summary>
        /// Only the icon whose index equals party.ID is active after SetUpThumb; an ID outside the
        /// array leaves all of them off.
        /// </summary>
        public GameObject[] m_PartySelectIconList = new GameObject[cUnitParty.PARTY_MAX];    // パーティ番号を取得する為の配列
        public GameObject m_UnitListRoot;　         // ユニットリスト（一覧）の親オブジェクト
		public GameObject m_UnitListGrid;           // ユニットリスト（一覧）のグリッドオブジェクト
        public GameObject m_ScrollViewRoot;         // ユニットリスト（一覧）のスクロールビューの親オブジェクト
        public ScrollRect m_ScrollRect;             // ユニットリスト（一覧）のスクロールビュー
        /// <summary>
        /// One root per member slot; SetPartyThumbItems indexes this array by thumbnail, so it
        /// needs at least as many roots as thumbnails.
        /// </summary>
        public GameObject[] m_PartyThumbRoot = new GameObject[cUnitParty.MEMBER_MAX];   // パーティメンバー表示エリア（４つ）の親オブジェクト
        public GameObject m_PartyRoot;              // パーティ表示エリアの親オブジェクト
        public Text m_PartyMoneyText;               // パーティ表示エリアの合計額を表示するテキスト

        /// <summary>
        /// Indexed by (int)eUnitJob, so its order must match the enum.
        /// </summary>
        public Sprite[] m_JobSpriteList = new Sprite[(int)eUnitJob.Max];
        public GameObject[] m_PartyJobIconParent = new GameObject[cUnitParty.PARTY_MAX];

        public GameObject m_BgObj;                  // 背景オブジェクト
		public GameObject m_UnitPopUp;              // ユニット詳細表示用のポップアップオブジェクト
        public Button m_AllRevivalBtn;              //全回復ボタン

        eHomePhase m_Phase;                         // 現在のフェーズ
        public eHomePhase Phase { get { return m_Phase; } }

		mbUIHomeUnitListItem[] m_PartyMemberThumb;  // パーティメンバー表示用のユニットリスト

		mbUIHomeUnitListItem m_PopUpThumb;          // ポップアップ内の詳細情報
		mbUICommonDirection m_Direction;
        public mbUICommonDirection Direction { get { return m_Direction; } }

        bool m_isPressTopBtn = false;               // TOP側の遷移ボタンが押されたか？
		public bool PressTopBtn { get { return m_isPressTopBtn; } }
		
		bool m_isPressPartyBtn = false;             // パーティ遷移ボタンが押されたか？
		public bool PressPartyBtn { get { return m_isPressPartyBtn; } }
		
		bool m_isPressUnitListBtn = false;          // ユニット遷移ボタンが押されたか？
		public bool PressUnitListBtn { get { return m_isPressUnitListBtn; } }

        /// <summary>
        /// -1 means no tab was pressed; OnPressPartyTab1 to 5 set 0 to 4, and ResetButton restores
        /// -1.
        /// </summary>
        int m_PressPartyTabIdx = -1;                // パーティ表示番目の項目が押されたかどうか-1:押されていない、0-4:何番目のパーティが押されたか
        public int PressPartyTabIdx {  get { return m_PressPartyTabIdx; } }

        bool m_isPressPopBtn = false;               // ユニットポップアップの×ボタンが押されたか？
		public bool PressPopBtn { get { return m_isPressPopBtn; } }

        /// <summary>
        /// ResetButton does not clear this; callers clear it through the setter.
        /// </summary>
        bool m_isPressAllRevivalBtn = false;        // 全員のお見舞いをしたいかどうか
		public bool PressAllRevivalBtn {  get { return m_isPressAllRevivalBtn; } set { m_isPressAllRevivalBtn = value; } }

        /// <summary>
        /// Recorded only when SetPhase enters the screen while it is inactive. Later phase switches
        /// read it to choose between the scrollAnim and scrollAnim2 animator bools.
        /// </summary>
        bool m_IsUnitListFirst;                     // ユニットリストが最初はTrueそれ以外はFalse

        void Awake() {
			ResetButton();
		}

		// Use this for initialization
		void Start () {
		}
		
		
		// Update is called once per frame
		void Update () {
		
		}

		// ボタン押下フラグのReset
		public void ResetButton()
		{
			// Clears the navigation flags and the tab index. The popup flag is cleared in
			// UpdatePopUp, and the all-revival flag through its setter.
			m_isPressTopBtn = false;
			m_isPressPartyBtn = false;
			m_isPressUnitListBtn = false;
            m_PressPartyTabIdx = -1;
        }

        // TopBtn ボタン押下
        public void OnPressTop() {
			m_isPressTopBtn = true;
		}

        ///　PartyBtnボタン押下
		public void OnPressParty() {
			m_isPressPartyBtn = true;
		}

        /// UnitListBtnボタン押下
		public void OnPressUnitList() {
			m_isPressUnitListBtn = true;
		}

		///ポップアップ表示ボタン押下
		public void OnPressUnitPopUp() {
			m_isPressPopBtn = true;
		}

        // 全回復ボタン押下
		public void OnPressAllRevival() {
			m_isPressAllRevivalBtn = true;
		}

        // パーティの1項目目を押下
        public void OnPressPartyTab1()
        {
            m_PressPartyTabIdx = 0;
        }
        // パーティの2項目目を押下
        public void OnPressPartyTab2()
        {
            m_PressPartyTabIdx = 1;
        }
        // パーティの3項目目を押下
        public void OnPressPartyTab3()
        {
            m_PressPartyTabIdx = 2;
        }
        // パーティの4項目目を押下
        public void OnPressPartyTab4()
        {
            m_PressPartyTabIdx = 3;
        }
        // パーティの5項目目を押下
        public void OnPressPartyTab5()
        {
            m_PressPartyTabIdx = 4;
        }

        /// <summary>
        /// ユニットリストの設定
        /// </summary>
        /// <param name="list_items">mbUIHomeUnitListItemのリスト</param>
        public void SetListItems(mbUIHomeUnitListItem[] list_items)
		{
			// Each item moves under the grid with its local scale reset to one, because SetParent
			// keeps world scale. The item is then given the scroll rect so its list root can refer
			// to it.
			for (int idx = 0; idx < list_items.Length; ++idx)
			{
				GameObject obj = list_items[idx].gameObject;
				obj.transform.SetParent( m_UnitListGrid.transform );
                obj.transform.SetParent(m_UnitListGrid.transform);
                obj.transform.localScale = Vector3.one;

				list_items[idx].SetScrollRect( m_ScrollRect );
			}
		}

		// パーティメンバー表示エリアのユニットを設定
		public void SetPartyThumbItems(mbUIHomeUnitListItem[] party_thumbs) {
			m_PartyMemberThumb = party_thumbs;

			// Thumbnail idx goes under m_PartyThumbRoot[idx], unscaled and centered on its root.
			for (int idx = 0; idx < m_PartyMemberThumb.Length; ++idx) {
				GameObject obj = m_PartyMemberThumb [idx].gameObject;
				obj.transform.SetParent (m_PartyThumbRoot [idx].transform);
				obj.transform.SetParent (m_PartyThumbRoot [idx].transform);
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
			}
		}

		// 表示中のパーティメンバーを一括更新
		public void SetUpThumb(cUnitParty party)
		{
			// party.m_UnitList needs at least as many entries as there are thumbnails; a null
			// entry makes SetUnit show an empty slot.
			for (int idx = 0; idx < m_PartyMemberThumb.Length; ++idx)
			{
				m_PartyMemberThumb[ idx ].SetUnit( party.m_UnitList[ idx ] );
			}
            // パーティ番号表示を更新
            for (int idx = 0; idx < m_PartySelectIconList.Length; ++idx)
            {
                m_PartySelectIconList[idx].SetActive(idx == party.ID);
            }
        }

        /// <summary>
        /// 所持金の更新
        /// </summary>
        /// <param name="money">所持金</param>
        public void UpdateMoneyText(int money) {
			m_MoneyText.text = money.ToString();
		}

        /// <summary>
        /// 所持ユニット数更新
        /// </summary>
        /// <param name="count"></param>
        /// <param name="max"></param>
		public void UpdateUnitCountText(int count, int max)
		{
            //所持ユニット数の設定
            mbParamManager param = mbGameManager.getInstance().ParamManager;
            string str_name = count < max ? "CommonFraction" : "CommonFractionRed";
            m_UnitCountTxt.text = string.Format(param.GetLocalizeText(str_name), count, max);
        }

        // パーティ内の職業アイコンを更新する
        public void UpdatePartyJobIcon()
        {
            // Reads every party from the player by index, from 0 to PARTY_MAX - 1, to rebuild all
            // icon rows.
            cUnitParty[] parties = new cUnitParty[cUnitParty.PARTY_MAX];
            for (int idx = 0; idx < parties.Length; ++idx)
            {
                // 今表示中のパーティ番号の情報を取得
                parties[idx] = mbGameManager.getInstance().ParamManager.Player.GetUnitParty(idx);
            }
            // UI更新
            for (int i = 0; i < m_PartyJobIconParent.Length; ++i)
            {
                for (int j = 0; j < cUnitParty.MEMBER_MAX; ++j)
                {
                    // Icon j is the j-th Image under the party's parent, inactive ones included,
                    // so child order must follow member order. An empty member hides its icon and
                    // skips the sprite.
                    Image img = m_PartyJobIconParent[i].GetComponentsInChildren<Image>(true)[j];
                    img.gameObject.SetActive(!(parties[i].m_UnitList[j] == null));
                    if (!img.gameObject.activeSelf)
                    {
                        continue;
                    }
                    img.sprite = m_JobSpriteList[(int)parties[i].m_UnitList[j].Job];
                }
            }
        }

        // パーティの合計金額の更新
        public void UpdatePartyMoneyText()
		{
			// Sums CombatCost over the filled thumbnails. For example, members costing 120 and 80
			// plus two empty slots give 200. Before SetPartyThumbItems, the text shows 0.
			int ret = 0;
			if (m_PartyMemberThumb != null) {
				for (int idx = 0; idx < m_PartyMemberThumb.Length; ++idx)
				{
					if (m_PartyMemberThumb[ idx ].Unit != null)
					{
						ret += m_PartyMemberThumb[ idx ].Unit.CombatCost();
					}
				}
			}
			m_PartyMoneyText.text = ret.ToString();
		}

		// フェーズ設定/描画初期化
		public void SetPhase(eHomePhase phase)
		{
			// 今の画面は非表示の時setPhaseは遷移後の画面
            if (!gameObject.activeSelf) {
				// An inactive screen means this call is the entry transition: the background plays
				// its show direction, and m_IsUnitListFirst records whether entry was into the
				// list.
				m_BgObj.SetActive (true);
				
				mbUICommonDirection dir = m_BgObj.GetComponent<mbUICommonDirection> ();
				dir.startDirection (true, false, true);

                m_IsUnitListFirst = phase == eHomePhase.UnitList;

            }

            m_Phase = phase;

			// Refreshed on every call and exposed through Direction.
			m_Direction = m_ScrollViewRoot.GetComponent<mbUICommonDirection>();

			// ユニット一覧のThumbは遷移まではボタンを無効にしておきます
			foreach (mbUIHomeUnitListItem thumb in m_UnitListGrid.GetComponentsInChildren<mbUIHomeUnitListItem>( true )) {
				// Grid thumbnails, inactive ones included, are not clickable in the UnitList phase
				// and are clickable in every other phase.
				thumb.m_ThumbBtn.enabled = !(m_Phase == eHomePhase.UnitList);
			}

            switch (m_Phase)
			{
			case eHomePhase.UnitList:	// ユニット

				// The list layout puts the scroll view at x = 50 and keeps its y.
				m_ScrollViewRoot.transform.localPosition = new Vector3(LISTPOS_X_LIST, m_ScrollViewRoot.transform.localPosition.y);
				m_UnitListRoot.SetActive (true);
				// A visible screen means a switch from party to list: the party area plays its
				// hide direction, the animator flag depends on how the screen was entered, and the
				// list root plays its show direction.
				if (gameObject.activeSelf) {
					

					m_PartyRoot.SetActive (true);
					m_PartyRoot.GetComponent<mbUICommonDirection> ().startDirection (false, true, true);

					m_ScrollViewRoot.SetActive (true);
                    if(m_IsUnitListFirst)
                    {
                        m_Direction.GetComponent<Animator>().SetBool("scrollAnim", false);
                    }
                    else
                    {
                        m_Direction.GetComponent<Animator>().SetBool("scrollAnim2", true);
                    }

					m_UnitListRoot.GetComponent<mbUICommonDirection> ().startDirection (true, false , true);
				}
				else {
					// Direct entry into the list: the party area stays off and the scroll view
					// slides in.
					m_PartyRoot.SetActive (false);
                    m_Direction.setDirectionParam(mbUICommonDirection.eDirectionType.スライド, mbUICommonDirection.eDirectionType.スライド, -1);
					m_ScrollViewRoot.SetActive (true);
					m_Direction.startDirection (true, false, true);
				}

                break;
			case eHomePhase.Party:		// パーティ

				// The party layout moves the scroll view to x = 634. The animator bools set in
				// this branch are the opposite of those set in the list branch.
				m_ScrollViewRoot.transform.localPosition = new Vector3(LISTPOS_X_PARTY, m_ScrollViewRoot.transform.localPosition.y);
				m_ScrollViewRoot.SetActive (true);
				if (gameObject.activeSelf) {

                    if (m_IsUnitListFirst)
                    {
                        m_Direction.GetComponent<Animator>().SetBool("scrollAnim", true);
                    }
                    else
                    {
                        m_Direction.GetComponent<Animator>().SetBool("scrollAnim2", false);
                    }


                    m_UnitListRoot.GetComponent<mbUICommonDirection> ().startDirection (false, true, true);
				}
				else {
                    // Direct entry into party: the scroll view slides in from the left and the
                    // unit list root is turned off.
                    m_Direction.setDirectionParam(mbUICommonDirection.eDirectionType.スライド_左, mbUICommonDirection.eDirectionType.スライド_左, -1);
                    m_Direction.startDirection (true, false, true);
					
					m_UnitListRoot.SetActive (false);					
				}

				// The party area ends up shown on both paths.
				m_PartyRoot.SetActive (true);
				m_PartyRoot.GetComponent<mbUICommonDirection> ().startDirection (true, false, true);

				break;
			// Other phases update only m_Phase, m_Direction and the thumbnail buttons.
			default:
				break;
			}

		}

		// UnitPopUpのユニット設定
		public void SetUnitPopUp(mbUIHomeUnitListItem thumb) {
			// Kept for UpdatePopUp, and reparented into the popup unscaled and centered.
			m_PopUpThumb = thumb;
			GameObject obj = m_PopUpThumb.gameObject;
			obj.transform.SetParent (m_UnitPopUp.transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
		}

        // UnitPopUpのユニット更新
		public void UpdatePopUp(cUnit unit) {
			// Clearing the flag first means PressPopBtn reads false until the close button is
			// pressed again.
			m_isPressPopBtn = false;

			m_PopUpThumb.SetPopUpInfo (unit);

			m_UnitPopUp.SetActive (true);
		}
	}

}	// King.Home
