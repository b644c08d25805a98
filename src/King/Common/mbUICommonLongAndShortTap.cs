/*
 * Splits a press on this UI element into a long tap and a short tap. OnPointerDown starts m_Timer,
 * Update adds frame time while the press lasts and fires the long-tap event once the timer passes
 * m_longTapThresholdTime_sec, and OnPointerUp decides what the release adds. When no long-tap
 * listener exists, from the Inspector or from AddLongTapEvent, the timer is not run and release
 * fires the short-tap event directly.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using King.Common;

namespace King.Common{
    public class mbUICommonLongAndShortTap : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        [Tooltip("長押しされた際に呼び出す処理")]
		private UnityEvent m_LongTapEvent = null;

        [SerializeField]
        [Tooltip("長押し未満時に呼び出す処理")]
		private UnityEvent m_ShortTapevent = null;

        [SerializeField]	
		[Tooltip("長押しと判定するまでの時間")]
		private float m_longTapThresholdTime_sec = 0.5f;

		/// <summary>
		/// -1 means no press; Update only counts while it is at least -0.5.
		/// </summary>
		private float m_Timer = -1.0f;

		private Button m_Button = null;
		/// <summary>
		/// Set once an event has fired for the current press, so a press fires at most one of them;
		/// OnPointerDown clears it.
		/// </summary>
		private bool m_isEvent = false;
		// AddListener calls are not persistent, so GetPersistentEventCount does not count them.
		private bool m_isAddLongTapEvent = false;

		//押されているかどうか
		private bool m_IsDown = false;

		public void AddLongTapEvent( UnityAction call )
		{
			this.m_LongTapEvent.AddListener( call );
			this.m_isAddLongTapEvent = true;
		}

		public void AddShortTapEvent(UnityAction call)
		{
			this.m_ShortTapevent.AddListener(call);
        }

		// Use this for initialization
		void Start()
		{
			this.m_Button = this.GetComponent<Button>();
            this.m_isEvent = false;
		}
		
		// Update is called once per frame
		void Update()
		{
			if (m_Button != null)
			{
				// A non-interactable Button pauses the countdown.
				if (!m_Button.interactable)
				{
					return;
				}
			}
			
			if(m_LongTapEvent.GetPersistentEventCount() == 0 && !m_isAddLongTapEvent ){
				return;
			}
			if (m_Timer >= -0.5f){
				m_Timer += Time.deltaTime;
			}
			
			if (m_isEvent == false && m_Timer > m_longTapThresholdTime_sec)
			{
				if (m_LongTapEvent != null)
				{
					m_LongTapEvent.Invoke();	
				}
				if (m_Button != null)
				{
					m_Button.enabled = false;
					m_Button.enabled = true;
				}
				this.m_isEvent = true;
			}
		}
		
		public void OnPointerDown(PointerEventData eventData){
			m_Timer = 0.0f;
			m_isEvent = false;
			m_IsDown = true;
		}
		
		public void OnPointerUp(PointerEventData eventData){
			//長押しのイベントが登録されているかどうか
			if(m_LongTapEvent.GetPersistentEventCount() == 0 && !m_isAddLongTapEvent ){
				// m_IsDown makes the release count only once per press.
				if (m_IsDown){
					//短押しのイベントが登録されているかどうか
					if (m_ShortTapevent != null){
						m_ShortTapevent.Invoke();
					}
					m_IsDown = false;
				}
				return;
			}

			// Stops Update's counting for this press.
			m_Timer = -1.0f;
			// The long tap already fired while held, so the release adds nothing.
			if(m_isEvent){
				return;
			}
			m_isEvent = true;
			if (m_Timer > m_longTapThresholdTime_sec) {
				if (m_LongTapEvent != null) {
					m_LongTapEvent.Invoke ();
				}
			} else {
				if (m_ShortTapevent != null) {
					m_ShortTapevent.Invoke ();
				}        
			}
		}
	}
}
