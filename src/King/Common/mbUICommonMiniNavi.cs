/*
 * Shows a looping hint line for the current screen. ExecTipsLoop is a coroutine: on a new mode it
 * resets the display, loads that mode's texts and shows the first. It then shows the next text
 * every 6 seconds of real time, wrapping to the start, until another caller sets is_Finish to
 * true. Most modes read a list through cBattleTalkMan.getTalk, while the world-map selection modes
 * wrap one string from the ParamManager's GetLocalizeText in a one-element array. Calling it again
 * with the same mode keeps the loaded texts and position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace King.Common{
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

	public class mbUICommonMiniNavi : MonoBehaviour
	{
		/// <summary>
		/// Seconds of real time between texts.
		/// </summary>
		private const float TIME_OUT = 6.0f;
	
	    [SerializeField]
		private Text m_Text;
	    [SerializeField]
		private GameObject m_TextBaseObj;
	
		/// <summary>
		/// Index of the next text to show; wraps to 0 past the end.
		/// </summary>
		private int m_TextIndex;
		private eNaviMode m_Mode;
		private string[] m_NaviTextList;
		private bool m_isFinish = true;
		/// <summary>
		/// ExecTipsLoop keeps running until this becomes true.
		/// </summary>
		public bool is_Finish { get{ return m_isFinish; } set{ m_isFinish = value; } }
	
		void Awake ()
		{
			this.Init();
		}
	    
		/// <summary>
		/// m_isFinish is set true here, but ExecTipsLoop sets it false right after calling this.
		/// </summary>
		void Init ()
		{
			m_isFinish = true;
			m_TextIndex = 0;
			m_Mode = eNaviMode.None;
			m_NaviTextList = null;
			m_TextBaseObj.GetComponent<Animator>().enabled = false;
			m_TextBaseObj.SetActive(false);
		}
	
	    // Use this for initialization
	    private void Start ()
	    {
	    }
	    
	    // Update is called once per frame
	    private void Update ()
	    {
	    }
	    
	    private void OnDisable ()
	    {
	        this.m_TextBaseObj.GetComponent<Animator>().enabled = false;
			this.m_TextBaseObj.SetActive(false);
			// The text is hidden, so the next loop loads and shows it again even for the same mode.
			this.m_Mode = eNaviMode.None;
		}
		
		private void UpdateText ()
		{
			// アニメーションをONにする
			if (this.m_TextBaseObj.GetComponent<Animator>().enabled == false)
			{
				this.m_TextBaseObj.GetComponent<Animator>().enabled = true;
	        }
	
			if (this.m_TextBaseObj.activeInHierarchy == false)
	        {
				this.m_TextBaseObj.SetActive(true);
	        }
	
			// The text object is switched off while the text changes and switched back on
			// afterwards, so each new text is shown again.
			this.m_TextBaseObj.SetActive(false);
			
			// With 3 texts the calls show indices 0, 1, 2; on the next call 3 is past the end and
			// wraps to 0.
			if (m_TextIndex > m_NaviTextList.Length - 1)
			{
				m_TextIndex = 0;
			}
			this.m_Text.text = m_NaviTextList[m_TextIndex];
			m_TextIndex++;
			this.m_TextBaseObj.SetActive(true);
		}
	
		private void GetNaviText ()
		{
			if (m_Mode == eNaviMode.None)
			{
				return;
			}
			string key = string.Empty;
			switch (m_Mode)
			{
				case eNaviMode.Top:
					key = "MIniNavi_throne_";
					break;
				case eNaviMode.UnitList:
					key = "MIniNavi_list_";
					break;
				case eNaviMode.Party:
					key = "MIniNavi_formation_";
					break;
				case eNaviMode.Facility:
					key = "MIniNavi_town_";
					break;
				case eNaviMode.Audition:
					key = "MIniNavi_audition_";
					break;

				case eNaviMode.WorldMap_Top:
					key = "MIniNavi_world_";
					break;

				case eNaviMode.WorldMap_PartySelect:
					key = "MIniNavi_world_selectBase";
					break;

				case eNaviMode.WorldMap_PointSelect:
					key = "MIniNavi_world_selectForce";
					break;
				
				case eNaviMode.WorldMap_SelectOK:
					key = "MIniNavi_world_sortie";
					break;

				default:
					return;
			}
			// The first switch picked the key; this one picks which source reads it.
			switch (m_Mode)
			{
			case eNaviMode.Top:
			case eNaviMode.UnitList:
			case eNaviMode.Party:
			case eNaviMode.Facility:
			case eNaviMode.Audition:
				m_NaviTextList = King.Battle.cBattleTalkMan.getTalk(key);
				break;

			case eNaviMode.WorldMap_Top:
				m_NaviTextList = King.Battle.cBattleTalkMan.getTalk(key);
				break;

			case eNaviMode.WorldMap_PartySelect:
				mbParamManager param = mbGameManager.getInstance().ParamManager;
				m_NaviTextList = new string[1];
				m_NaviTextList[0] = param.GetLocalizeText(key);
				break;

			case eNaviMode.WorldMap_PointSelect:
				param = mbGameManager.getInstance().ParamManager;
				m_NaviTextList = new string[1];
				m_NaviTextList[0] = param.GetLocalizeText(key);
				break;

			case eNaviMode.WorldMap_SelectOK:
				param = mbGameManager.getInstance().ParamManager;
				m_NaviTextList = new string[1];
				m_NaviTextList[0] = param.GetLocalizeText(key);
				break;

			}
		}
	
		private void SetMode (eNaviMode mode)
		{
			this.m_Mode = mode;
			this.GetNaviText();
		}
	
		public IEnumerator ExecTipsLoop (eNaviMode mode)
		{
			if (this.m_Mode != mode)
			{
				this.Init();
				this.SetMode(mode);
				UpdateText();
			}
			m_isFinish = false;
			// realtimeSinceStartup ignores the time scale, so texts still change while the game is
			// paused.
			float start = Time.realtimeSinceStartup;
			
			while (false == m_isFinish)
			{
				if (start + TIME_OUT < Time.realtimeSinceStartup)
				{
					// テキスト送り
					if (m_NaviTextList.Length > 1)
					{
						// A single text stays as shown; only lists of two or more advance.
						this.UpdateText();
					}
					// 時刻更新
					start = Time.realtimeSinceStartup;
				}
				
				yield return null;
			}
		}
	}
}
