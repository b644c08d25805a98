/*
 * Drives the home screen's top bar. It shows money and the owned-unit count, and it records which
 * menu button was pressed so other code can read PressPhaseBtn. It also runs the rewarded movie ad
 * button. Each frame, Update points the ad object's callbacks at this component and enables the ad
 * button only when a reward is still claimable and a movie is loaded. Pressing the button stops
 * the BGM and plays the movie. The back callback restarts the BGM. The reward callback grants and
 * saves the reward, stores a localized message in RewardMessage until clearRewardMessage, and
 * refreshes the money text and ad button state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace King.Home {
	public class mbUIHomeTop : MonoBehaviour {

		public Text m_MoneyText;            // お金のテキスト
        public Text m_UnitCountTxt;          //人数表示作成

        public GameObject m_ButtonListRoot; // ボタンリストのRoot

		public Button m_AuditionBtn;		// オーディションボタン

        /// <summary>
        /// Max is the value meaning no button has been pressed, as set again in Awake; the OnPress
        /// handlers overwrite it with their phase.
        /// </summary>
        eHomePhase m_PressPhase = eHomePhase.Max; // UIにて押されたボタンフェーズ


        /// <summary>
        /// Written by the reward callback from a localized template. It is null until the first
        /// reward with non-empty text, and it keeps its value until it is reassigned or cleared.
        /// </summary>
        public string RewardMessage
        {
            get { return m_RewardMessage; }
            set { m_RewardMessage = value; }
        }


        public eHomePhase PressPhaseBtn {
			get {
				return m_PressPhase;
			}
			set {
				m_PressPhase = value;
			}
		}

		/// <summary>
		/// Guards the one-time assignment of ads.rewardCallback in Update; only Awake resets it.
		/// </summary>
		private bool m_rewardCallbackRegistered;

        private string m_RewardMessage;

        void Awake() {
			m_PressPhase = eHomePhase.Max;
			m_rewardCallbackRegistered = false;
			// Running this in Awake makes the on/off icons and the cached interactable flag match
			// the player's reward state before Update first reads them.
			updateMovieAdsButton();
		}

		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {

            // The movie button needs both a claimable reward (cached by updateMovieAdsButton) and
            // a loaded movie; with no ads object, the button is left as it was.
            TallaVio.GoogleMobileAds.mbAds ads = mbGameManager.getInstance().ads;
			if (ads != null) {

				if (m_buttonMovieAds != null) {
					m_buttonMovieAds.interactable = m_isInteractableMovieButton && ads.isLoadedMovie ();
				}

				// Reassigned every frame, so the back handler targets this component, while the
				// reward handler below is assigned just once.
				ads.backCallback = () => { returnMovieAds(); };
				if (m_rewardCallbackRegistered == false) {
					ads.rewardCallback = () => { getRewardMovieAds(); } ;
					m_rewardCallbackRegistered = true;
				}
			}
		}

		// ユニットボタン押下
		public void OnPressUnitPhase() {
			m_PressPhase = eHomePhase.UnitList;
		}

		// オーディションボタン押下
		public void OnPressAuditionPhase() {
			m_PressPhase = eHomePhase.Audition;
		}

		// パーティボタン押下
		public void OnPressPartyPhase() {
			m_PressPhase = eHomePhase.Party;
		}

		// 戦闘ボタン押下
		public void OnPressCombatPhase() {
			m_PressPhase = eHomePhase.Combat;
		}

		// 街ボタン押下
		public void OnPressCityPhase() {
			m_PressPhase = eHomePhase.City;
		}

		// オプションボタン押下
		public void OnPressOptionPhase() {
			m_PressPhase = eHomePhase.Option;
		}

		// ムービー広告押下
		public void OnPressMovieAdsPhase() {
			// BGMをとめる
			TallaVio.AUSM.cBgm.Stop();
			mbGameManager.getInstance().ads.playMovie ();
		}


		// 所持金の更新
		public void UpdateMoneyText(int money) {
			m_MoneyText.text = money.ToString();
		}

		// 所持ユニット数更新
		public void UpdateUnitCountText(int count,int max)
		{
			//所持ユニット数の設定
			mbParamManager param = mbGameManager.getInstance ().ParamManager;
            // Once the count reaches max, the red format is used: 10 of 10 picks CommonFractionRed
            // and 9 of 10 picks CommonFraction. The localized text takes count as {0} and max as
            // {1}.
            string str_name = count < max ? "CommonFraction" : "CommonFractionRed";
            m_UnitCountTxt.text = string.Format(param.GetLocalizeText(str_name), count, max);
		}

		// ボタンリスト表示切替
		public void ShowTopBtnList(bool is_show)
		{
			mbParamManager param = mbGameManager.getInstance().ParamManager;
			// Audition stays disabled while GetUnitList(true) returns no units.
			m_AuditionBtn.interactable = param.Player.GetUnitList( true ).Count > 0;

			// A direction starts only when visibility actually changes. The root is activated
			// first, even when hiding, so the direction runs on an active object.
			if (m_ButtonListRoot.activeInHierarchy != is_show)
			{
				m_ButtonListRoot.SetActive( true );
				m_ButtonListRoot.GetComponent<King.Common.mbUICommonDirection>().startDirection(is_show, is_show == false, true);
			}
		}

		private void returnMovieAds() {
			TallaVio.AUSM.cBgm.Play(TallaVio.AUSM.eBgmId.Throne, 0.5f);
		}

		private void getRewardMovieAds() {

			mbParamManager param = mbGameManager.getInstance().ParamManager;

			// The reward text is looked up by the player's claim count, read before addAdsReward
			// is called; the message also uses AdsRewardMoney from before that call.
			uint count = (uint)param.Player.AdsRewardCount;

            // 表示文字取得
            string text = param.GetAdsRewardData(count)._text;
            // With empty text, the previous message is kept unchanged.
            if (!string.IsNullOrEmpty(text))
            {
                string t = param.GetLocalizeText(text);
                // 保存
                m_RewardMessage = string.Format(t, param.Player.AdsRewardMoney);
            }

            // 報酬の受け取りを更新
            param.Player.addAdsReward();
			// The claim is saved right after it is granted; the money text and ad button are then
			// refreshed from the updated player.
			param.SaveData.Save ();


            // パラメータ更新とボタンの更新
            UpdateMoneyText(param.Player.Money);
			updateMovieAdsButton();
            

            Debug.Log (string.Format ("Get Reward : count={0} money={1}", param.Player.AdsRewardCount, param.Player.Money));


		}

        /// <summary>
        /// メッセージクリア
        /// </summary>
        public void clearRewardMessage()
        {
            m_RewardMessage = string.Empty;
        }

		private void updateMovieAdsButton() {
			mbParamManager param = mbGameManager.getInstance ().ParamManager;

			// getable feeds both the interactable flag that Update reads and the on/off
			// indicators; m_God follows BombTicket, and each object is optional.
			bool getable = param.Player.isGetableAdsReward ();
			m_isInteractableMovieButton = getable;
			if (m_AdsOn != null) {
				m_AdsOn.SetActive (getable);
			}
			if (m_AdsOff != null) {
				m_AdsOff.SetActive (!getable);
			}
			if (m_God != null) {
				m_God.SetActive (param.Player.BombTicket);
			}
		}

		private bool m_isInteractableMovieButton;
		public GameObject m_BGObj;     // 背景炎用
		public GameObject m_LeftFire;	// 左の炎
		public Button m_buttonMovieAds;
		public GameObject m_AdsOn;
		public GameObject m_AdsOff;
		public GameObject m_God;

		public void EnableBG() {
			// 背景を有効にする
			m_BGObj.SetActive (true);
			//　炎の表示位置調整
			Animator anim = m_LeftFire.GetComponentInChildren<Animator> ();
			// Restarts layer 0's current state at normalized time 0.3, so the left fire starts
			// partway through its animation instead of at the beginning.
			anim.Play (anim.GetCurrentAnimatorStateInfo (0).shortNameHash, -1, 0.3f);
		}

	}
}
