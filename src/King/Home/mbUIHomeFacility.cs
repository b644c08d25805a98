/*
 * Drives the facility screen panel, which holds one item component per facility id. Each frame
 * Update copies any item's invest press into m_PressFacility, which the caller reads through
 * PressFacilityBtn; Max means nothing was pressed. The top, weapon-list and armor-list buttons
 * only raise flags for the caller to poll.
 */
using UnityEngine;
using UnityEngine.UI;
using King.Common;

namespace King.Home
{
    public class mbUIHomeFacility : MonoBehaviour
    {
        public Text m_MoneyText;
        public Text m_UnitCountTxt;

        /// <summary>
        /// Sized by eFacilityID.Max. ResetButton, Update and SetFacility loop over every entry, so
        /// each slot must be assigned.
        /// </summary>
        public mbUIHomeFacilityItem[] m_UIHomeFacilityItem = new mbUIHomeFacilityItem[(int)King.Common.eFacilityID.Max];

        public Common.mbUICommonDirection m_UICommonDirection;
        /// <summary>
        /// eFacilityID.Max is the "no facility pressed" value.
        /// </summary>
        private King.Common.eFacilityID m_PressFacility = King.Common.eFacilityID.Max;

        private bool m_isPressTopBtn;
        private bool m_isPressWeaponListBtn;
        private bool m_isPressArmorListBtn;

        public Common.mbUICommonDirection UICommonDirection
        {
            get { return m_UICommonDirection; }
        }

        public King.Common.eFacilityID PressFacilityBtn
        {
            get { return m_PressFacility; }
            set{ m_PressFacility = value; }
        }

        public bool PressTopBtn
        {
            get { return m_isPressTopBtn; }
        }

        public bool PressWeaponListBtn
        {
            get { return m_isPressWeaponListBtn; }
            set{ m_isPressWeaponListBtn = value; }
        }

        public bool PressArmorListBtn
        {
            get { return m_isPressArmorListBtn; }
            set{ m_isPressArmorListBtn = value; }
        }

        /// <summary>
        /// Clears the facility choice, the top flag and each item's own flags; the weapon-list and
        /// armor-list flags are not touched here and are cleared through their setters.
        /// </summary>
        public void ResetButton()
        {
            m_PressFacility = King.Common.eFacilityID.Max;
            m_isPressTopBtn = false;

            for(int i=0; i<m_UIHomeFacilityItem.Length; i++)
            {
                m_UIHomeFacilityItem[i].ResetButton();
            }
        }

        void Awake()
        {
            ResetButton();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // If several items report a press in the same frame, the last one in the array wins.
            // An item's flag stays set until its ResetButton, so the choice is copied again every
            // frame.
            for(int i=0; i<m_UIHomeFacilityItem.Length; i++)
            {
                if(m_UIHomeFacilityItem[i].PressInvest)
                {
                    m_PressFacility = m_UIHomeFacilityItem[i].m_ID;
                }
            }
        }

        public void OnPressTop()
        {
            m_isPressTopBtn = true;
        }

        public void OnPressWeaponList()
        {
            m_isPressWeaponListBtn = true;
        }

        public void OnPressArmorList()
        {
            m_isPressArmorListBtn = true;
        }

        public void UpdateMoneyText(int money)
        {
            m_MoneyText.text = money.ToString();
        }

        public void UpdateUnitCountText(int count, int max)
        {
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            // Below the cap the normal fraction text is used, at or above it the red one: 30 of 30
            // uses CommonFractionRed.
            string key = count < max ? "CommonFraction" : "CommonFractionRed";
            m_UnitCountTxt.text = string.Format(pm.GetLocalizeText(key), count, max);
        }

        public void SetFacility()
        {
            // Each item refreshes its own display.
            for(int i=0; i<m_UIHomeFacilityItem.Length; i++)
            {
                m_UIHomeFacilityItem[i].SetFacility();
            }

        }
    }
}
