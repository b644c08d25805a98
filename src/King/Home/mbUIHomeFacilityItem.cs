/*
 * Drives one facility row on the home screen: SetFacility reads the player's facility for m_ID and
 * updates the name, level text and invest controls, while OnPressInvest raises a flag, exposed
 * through PressInvest, that stays set until ResetButton clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Object = UnityEngine.Object;

namespace King.Home
{
	public class mbUIHomeFacilityItem  : MonoBehaviour
	{
		//施設ID
		public King.Common.eFacilityID m_ID;
		//施設の名前のテキスト
		public UnityEngine.UI.Text m_NameText;
		//施設のレベルのテキスト
		public UnityEngine.UI.Text m_LevelText;
		//インフェスト実行中のオブジェクト
		public GameObject m_ExecInvestObj;
		//インフェストボタンのオブジェクト
		public GameObject m_InvestBtnObj;
		//インフェストボタン
		public UnityEngine.UI.Button m_InvestBtn;

		//施設のデータを持つクラス（施設のレベル、所長のIDが入っています）
		King.Common.cFacilityBase m_Facility;

		bool m_isPressInvest;
		public bool PressInvest
		{
			get{ return m_isPressInvest;}
		}

		public void ResetButton(){
			m_isPressInvest = false;
		}
		// Use this for initialization
		void Awake () {
				ResetButton();
		}
	
		void Start () {
		
		}

		void Update () {
		
		}
		
		
		public void OnPressInvest(){

			//インフェストを押したときにフラグを立てて親のmbUIHomeFacilityManagerで施設のインフェスト情報を保存する
			m_isPressInvest = true;
		}


		/*・施設の情報を設定し表示する
		 */
		public void SetFacility()
		{
			// 施設データ取得
			mbParamManager paramManager =
				mbGameManager.getInstance().ParamManager;
			
			m_Facility = paramManager.Player.GetFacility(m_ID);
			
			// インベスト情報適用
			m_InvestBtn.interactable = m_Facility.Level < King.Common.cFacilityBase.LEVEL_MAX;
			m_ExecInvestObj.SetActive( m_Facility.isExecInvest );
			m_InvestBtnObj.SetActive( !m_Facility.isExecInvest );	// investe中はきえる
			
			// 名前適用
			m_NameText.text = m_Facility.Name;
			
			// Lv適用
			String strLv =
				( 
					m_Facility.Level < King.Common.cFacilityBase.LEVEL_MAX )
					? m_Facility.Level.ToString() 
					:paramManager.GetLocalizeText("CommonMax");

			// CommonLevel is used as a format string with strLv as {0}; at LEVEL_MAX strLv is the
			// localized CommonMax text instead of a number.
			m_LevelText.text = 
				String.Format(paramManager.GetLocalizeText("CommonLevel"),strLv);
		}

	}
}
