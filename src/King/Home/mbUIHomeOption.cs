/*
 * Drives the options menu, which has an option top page and a help page. Exec shows the panel,
 * then checks each frame the flags the callbacks set. It swaps pages with slide directions and
 * opens the scroll text dialog for other buttons, using GetText for the content. On exit it closes
 * whichever page m_isOptionTop says is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using King.Common;
using TallaVio.AUSM;

namespace King.Home
{
	public class mbUIHomeOption : MonoBehaviour
	{
		public GameObject m_OptionTopRoot;
		public GameObject m_HelpTopRoot;

		public Common.mbUICommonDirection m_OptionTopDirection;
		public Common.mbUICommonDirection m_HelpTopDirection;

		private bool m_isPressTopBtn;
		private bool m_isPressBackBtn;
		/// <summary>
		/// eHomeOptionButton.Max is the "nothing pressed" value.
		/// </summary>
		private eHomeOptionButton m_PressButton = eHomeOptionButton.Max;
		/// <summary>
		/// True while the option top page is the visible one; ShowHelpTop always sets it false and
		/// ShowOptionTop sets it to its argument.
		/// </summary>
		private bool m_isOptionTop = true;

		public bool PressTopBtn{
			get { return m_isPressTopBtn; }
		}

		public bool PressBackBtn{
			get { return m_isPressBackBtn; }
		}

		public eHomeOptionButton PressButton
		{
			get{ return m_PressButton; }
			set{ m_PressButton = value; }
		}

		/// <summary>
		/// Help switches to the help page, Max means no press, and the other values each pick a
		/// text in GetText.
		/// </summary>
		public enum eHomeOptionButton
		{
			Help = 0,
			Record,
			License,
			Help_Top,
			Help_UnitList,
			Help_Audition,
			Help_Party,
			Help_Combat,
			Help_City,

			Max
		}

		public void ResetButton()
		{
			m_isPressTopBtn = false;
			m_isPressBackBtn = false;
			m_PressButton = eHomeOptionButton.Max;
		}

		void Awake(){
			ResetButton ();
		}

		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{
		}

		public void OnPressTop(){
			m_isPressTopBtn = true;
		}

		public void OnPressBack()
		{
			m_isPressBackBtn = true;

		}

		public void OnPressHelp(){
			m_PressButton = eHomeOptionButton.Help;
		}

		public void OnPressRecord(){
			m_PressButton = eHomeOptionButton.Record;
		}

		public void OnPressLicense(){
			m_PressButton = eHomeOptionButton.License;
		}

		public void OnPressHelp_Top(){
			m_PressButton = eHomeOptionButton.Help_Top;
		}

		public void OnPressHelp_UnitList(){
			m_PressButton = eHomeOptionButton.Help_UnitList;
		}

		public void OnPressHelp_Audition(){
			m_PressButton = eHomeOptionButton.Help_Audition;
		}

		public void OnPressHelp_Party(){
			m_PressButton = eHomeOptionButton.Help_Party;
		}

		public void OnPressHelp_Combat(){
			m_PressButton = eHomeOptionButton.Help_Combat;
		}

		public void OnPressHelp_City(){
			m_PressButton = eHomeOptionButton.Help_City;
		}

		/// <summary>
		/// Record builds a summary of all records, and the other buttons return fixed localized
		/// texts. Help, Max and any value without a case return an empty string.
		/// </summary>
		public string GetText(eHomeOptionButton btn)
		{
			mbParamManager pm = mbGameManager.getInstance().ParamManager;
			switch (btn) 
			{
			case eHomeOptionButton.Record:
				string format = pm.GetLocalizeText("HomeRecord");
				string[] str =  new string[(int)eRecord.Max];
				for (int i = 0; i < (int)eRecord.Max; i++) 
				{
					// 記録が-1の場合は？で表示する
					str [i] = pm.Record.GetRecord ((eRecord)i) == -1 ? "？" : pm.Record.GetRecord ((eRecord)i).ToString();
				}
				// Only the first eight records reach the format, so eRecord must have at least
				// eight members before Max.
				return string.Format (format, str[0], str[1], str[2], str[3], str[4], str[5], str[6], str[7]);

			case eHomeOptionButton.License:
				return pm.GetLocalizeText ("TitleLicenseText");

			case eHomeOptionButton.Help_Top:
				return pm.GetLocalizeText ("HomeHelp_Top");

			case eHomeOptionButton.Help_UnitList:
				return pm.GetLocalizeText ("HomeHelp_Hero");

			case eHomeOptionButton.Help_Audition:
				return pm.GetLocalizeText ("HomeHelp_Audition");

			case eHomeOptionButton.Help_Party:
				return pm.GetLocalizeText ("HomeHelp_Party");

			case eHomeOptionButton.Help_Combat:
				return pm.GetLocalizeText ("HomeHelp_WorldMap");

			case eHomeOptionButton.Help_City:
				return pm.GetLocalizeText ("HomeHelp_Facility");

			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Activates the page before it animates in and deactivates it only after the hide
		/// animation finishes.
		/// </summary>
		public IEnumerator ShowOptionTop(bool is_show){
			m_isOptionTop = is_show;
			if (is_show)
				m_OptionTopRoot.SetActive (true);
			m_OptionTopDirection.startDirection (is_show, false, true);
			while (m_OptionTopDirection.isRunDirection ()) {
				yield return null;
			}
			if (!is_show)
				m_OptionTopRoot.SetActive (false);
		}
		/// <summary>
		/// Clears m_isOptionTop even when hiding, so callers that restore the option page must run
		/// ShowOptionTop after this.
		/// </summary>
		public IEnumerator ShowHelpTop(bool is_show){
			m_isOptionTop = false;
			if(is_show)
				m_HelpTopRoot.SetActive (true);
			m_HelpTopDirection.startDirection (is_show, false, true);
			while (m_HelpTopDirection.isRunDirection ()) {
				yield return null;
			}
			if(!is_show)
				m_HelpTopRoot.SetActive (false);
		}

	    public IEnumerator Exec(Common.mbUICommonScrollTextDlg dlg)
        {
            // 表示されてからだと描画の関係上不自然なので先に表示しておく
            gameObject.SetActive (true);
            // The help page starts hidden and the option top page is animated in.
            m_HelpTopRoot.SetActive (false);
            gameObject.GetComponent<Common.mbUICommonDirection>().startDirection(true, false, true);
            yield return ShowOptionTop (true);

            while (true)
            {
                if(Input.GetKeyDown(KeyCode.Escape))
                {
                    m_isPressTopBtn = true;
                }


                if(m_PressButton == eHomeOptionButton.Help)
                {
					// The option page hides in a separate coroutine while this one waits only for
					// the help page to appear.
					StartCoroutine (ShowOptionTop (false));
					yield return ShowHelpTop (true);
                    ResetButton();
                }
                else if(PressBackBtn)
                {
					// Changes the slide types for the trip back, then restores them once the
					// option page is shown, so a later Help press uses the restored settings.
					m_OptionTopDirection.setDirectionParam (Common.mbUICommonDirection.eDirectionType.スライド_左, Common.mbUICommonDirection.eDirectionType.スライド_左, -1);
					m_HelpTopDirection.setDirectionParam (Common.mbUICommonDirection.eDirectionType.スライド, Common.mbUICommonDirection.eDirectionType.スライド, -1);
					// ShowHelpTop is started first, so the ShowOptionTop(true) that follows sets
					// m_isOptionTop last and leaves it true.
					StartCoroutine (ShowHelpTop (false));
					yield return ShowOptionTop (true);
					m_OptionTopDirection.setDirectionParam (Common.mbUICommonDirection.eDirectionType.スライド, Common.mbUICommonDirection.eDirectionType.スライド_左, -1);
					m_HelpTopDirection.setDirectionParam (Common.mbUICommonDirection.eDirectionType.スライド, Common.mbUICommonDirection.eDirectionType.スライド_左, -1);
                    ResetButton();
                }
                else
                {
                    // The top button, or Escape, is honored only on a pass where neither Help nor
                    // Back was pressed.
                    if(PressTopBtn)
                    {
                        break;
                    }

                    // Any remaining button opens the scroll dialog with its text and waits for it
                    // to close.
                    if(m_PressButton != eHomeOptionButton.Max)
                    {
						yield return dlg.Exec(GetText(m_PressButton));

                        ResetButton();
                    }
                }
                yield return null;
            }
            

			// Closes the page that is currently visible. The option page close uses temporary
			// slide settings, which are restored afterwards.
			if (m_isOptionTop) {
                gameObject.GetComponent<Common.mbUICommonDirection>().startDirection(false, false, true);

				m_OptionTopDirection.setDirectionParam (Common.mbUICommonDirection.eDirectionType.スライド, Common.mbUICommonDirection.eDirectionType.スライド, -1);
				yield return ShowOptionTop (false);
				m_OptionTopDirection.setDirectionParam (Common.mbUICommonDirection.eDirectionType.スライド, Common.mbUICommonDirection.eDirectionType.スライド_左, -1);
			} else {
                gameObject.GetComponent<Common.mbUICommonDirection>().startDirection(false, false, true);

				yield return ShowHelpTop (false);
			}
			// The panel is deactivated only after the closing animation finishes.
			gameObject.SetActive (false);
            ResetButton();
        }
    }
}
