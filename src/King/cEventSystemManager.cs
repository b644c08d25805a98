/*
 * Lazily created singleton that caches the scene's EventSystem and lets callers read or switch its
 * enabled flag through a static property. FindObjectOfType fills the cache on first use, and the
 * search runs again on each access while the cache is still null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace King
{
	public class cEventSystemManager
	{
		/* =================================================================================
		 * シングルトン.
		 =================================================================================*/
		private static cEventSystemManager s_instance = null;

		private cEventSystemManager ()
		{
			// Reading the property here already runs the search, so the cache is set at creation
			// whenever an EventSystem exists.
			m_eventSystem = eventSystem;
		}

		private static cEventSystemManager Instance
		{
			get
			{
				if( s_instance == null )
				{
					s_instance = new cEventSystemManager();
				}
			
				return s_instance;
			}
		}

		/* =================================================================================
		 * メンバ.
		 =================================================================================*/

		// ReceiveInput 用のキャッシュ
		private EventSystem m_eventSystem;

		/* =================================================================================
		 * アクセッサ.
		 =================================================================================*/
		public static bool enableEventSystem
		{
			get
			{
				// When no EventSystem is found, the getter reports false and the setter does
				// nothing.
				return Instance.eventSystem == null ? false : Instance.eventSystem.enabled;
			}
			set
			{
				if( Instance.eventSystem == null )
				{
					return;
				}

				Instance.eventSystem.enabled = value;
			}
		}

		EventSystem eventSystem
		{
			get
			{
				if( m_eventSystem == null )
				{
					m_eventSystem = GameObject.FindObjectOfType<EventSystem>();
				}
				return m_eventSystem;
			}
		}
	}
}
