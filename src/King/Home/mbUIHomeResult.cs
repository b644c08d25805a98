/*
 * Shows a sequence of report messages one at a time, advancing on a screen tap or, optionally, on
 * a timeout. SetTextList must be called first; it stores the messages and shows the first one.
 * Exec plays a level-up or bad-news jingle for matching messages. ExecEpilogu switches the music
 * and the timeout once the epilogue's first message appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using King.Common;
using TallaVio.AUSM;

namespace King.Home
{
    public class mbUIHomeResult : MonoBehaviour
    {
        public Text m_NameTxt;
        public Text m_MessageTxt;
        public GameObject m_Chara;
        public GameObject m_Bg;

        private bool m_isPressScreenBtn;
        private string[] m_TextList;

		// Use this for initialization
		void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void OnPressScreen()
        {
            m_isPressScreenBtn = true;
        }

        void SetText(string str)
        {
            m_MessageTxt.text = str;
        }

        public void SetTextList( string[] str_list)
        {
            m_TextList = str_list;
            // Shows the first message straight away, so the list needs at least one entry.
            SetText(m_TextList[0]);
        }

		public IEnumerator Exec(float timeout = 0f)
        {
            for(int i=0; i<m_TextList.Length; i++)
            {
				// The timeout is measured from here, so it includes the 0.8 s wait: with a timeout
				// of 3, a message advances about 3 s after it appears.
				float start = Time.realtimeSinceStartup;
                SetText(m_TextList[i]);
                cSe.PlayOneShot(eSeId.PUB_ui_text_loop);

                // Matching uses the part of each localized template after "{0}", so messages with
                // a filled-in name still match. A playing jingle is stopped, and one frame passes
                // before the new one starts.
                if(   m_TextList[i].Contains(GetCheckTxt(mbGameManager.getInstance().ParamManager.GetLocalizeText("ResultReport_Hero02")))  // 領主レベルが上がった！     
                   || m_TextList[i].Contains(GetCheckTxt(mbGameManager.getInstance().ParamManager.GetLocalizeText("ResultReport_Study")))   // 勉強でステータスアップ
                   || m_TextList[i].Contains(GetCheckTxt(mbGameManager.getInstance().ParamManager.GetLocalizeText("ResultReport_Facility01"))) )   // 施設がレベルアップした    
                {
                    if (cJingle.isPlaying)
                    {
                        cJingle.Stop();
                        yield return null;
                    }
                    cJingle.Play(eJingleId.Levelup);
                }
                else if(   m_TextList[i].Contains(GetCheckTxt(mbGameManager.getInstance().ParamManager.GetLocalizeText("ResultReport_Hero03")))    // 領主はお金を減らした…   
                        || m_TextList[i].Contains(GetCheckTxt(mbGameManager.getInstance().ParamManager.GetLocalizeText("ResultReport_Facility02")))   // 施設が設備を損傷させた………
                        || m_TextList[i].Contains(GetCheckTxt(mbGameManager.getInstance().ParamManager.GetLocalizeText("ResultReport_BattlePoint03")))) // される「bbbbbに負けて…死んでった！！」
                {
                    if (cJingle.isPlaying)
                    {
                        cJingle.Stop();
                        yield return null;
                    }
                    cJingle.Play(eJingleId.Sobad);
                }


				// When time is paused (timeScale 0), a scaled wait would never end, so real time
				// is used instead.
				if (Time.timeScale <= 0f) {
					yield return new WaitForSecondsRealtime (0.8f);
				} else {
					yield return new WaitForSeconds (0.8f);
				}
                while(true)
                {
                    // A tap during the 0.8 s wait leaves the flag set, so the message advances as
                    // soon as that wait ends.
                    if(m_isPressScreenBtn)
                    {
                        m_isPressScreenBtn = false;
                        break;
                    }
					if (timeout > 0f) {
						if (start + timeout < Time.realtimeSinceStartup) {
							break;
						}
					}
                    yield return null;
                }
            }

            // Clears any tap left over so that the next run does not skip its first message.
            m_isPressScreenBtn = false;
        }

        string GetCheckTxt(string str)
        {
            // Returns the text after the first "{0}", so "A{0}B" gives "B"; a string with no
            // placeholder is returned whole.
            int idx = str.IndexOf("{0}");

            if(idx < 0) return str;

            return str.Substring(idx + "{0}".Length);
        }

        public IEnumerator ExecEpilogu(float credit_timeout, float epilogue_timeout)
        {
			// The credits timeout applies until the epilogue's first message appears; from that
			// message on, epilogue_timeout is used.
			float timeout = credit_timeout;
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            string epilogue_start = pm.GetLocalizeText("EndingText13");

            for (int i = 0; i < m_TextList.Length; i++)
            {
				float start = Time.realtimeSinceStartup;
                // Restarts the music with the epilogue track when the message contains the
                // localized EndingText13.
                if(m_TextList[i].Contains(epilogue_start))
                {
                    cBgm.Stop();
                    cBgm.Play(eBgmId.Epilogue, 0.5f);
					timeout = epilogue_timeout;
                }

                SetText(m_TextList[i]);
                // Scaled wait, then the same tap-or-timeout loop as Exec; a timeout of 0 or less
                // waits only for a tap.
                yield return new WaitForSeconds(0.8f);
                while (true)
                {
                    if (m_isPressScreenBtn)
                    {
                        m_isPressScreenBtn = false;
                        break;
                    }

					if (timeout > 0f) {
						if (start + timeout < Time.realtimeSinceStartup) {
							break;
						}
					}
                    yield return null;
                }
            }

            m_isPressScreenBtn = false;
        }
    }
}
