// Stand-in for the Unity engine's UI, EventSystems and Events: Text, Image, Button (interactable,
// onClick persistent calls), Slider, ScrollRect, pointer handlers and UnityEvent. Nothing is drawn;
// the host reads the texts and taps the buttons (Host.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	// A call set in the editor: the method of that name on the target object's components or on the
	// object itself (as GameObject.SetActive), with no argument or, in Bool mode, with m_Arguments'
	// bool.
	[Serializable]
	public sealed class PersistentCall
	{
		public GameObject m_Target;
		public string m_MethodName;
		public PersistentListenerMode m_Mode = PersistentListenerMode.Void;
		public ArgumentCache m_Arguments = new ArgumentCache();

		internal void invoke()
		{
			if (m_Target == null) return;
			bool withBool = m_Mode == PersistentListenerMode.Bool;
			var targets = new List<object>(m_Target.m_components) { m_Target };
			foreach (var c in targets)
			{
				MethodInfo m = c.GetType().GetMethod(m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, withBool ? new[] { typeof(bool) } : Type.EmptyTypes, null);
				if (m == null) continue;
				try { m.Invoke(c, withBool ? new object[] { m_Arguments.m_BoolArgument } : null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				return;
			}
			Debug.LogError("no method " + m_MethodName + " on " + m_Target.name);
		}
	}

	// The two modes the scenes use, with Unity's numbers.
	public enum PersistentListenerMode
	{
		Void = 1,
		Bool = 6,
	}

	[Serializable]
	public sealed class ArgumentCache
	{
		public bool m_BoolArgument;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();

		public int GetPersistentEventCount() { return m_Calls.Count; }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] private List<UnityAction> m_listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { (m_listeners ?? (m_listeners = new List<UnityAction>())).Add(call); }

		public void Invoke()
		{
			foreach (var call in m_Calls.ToArray()) call.invoke();
			if (m_listeners != null) foreach (var call in m_listeners.ToArray()) call();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
	}

	public class PointerEventData
	{
		internal PointerEventData() { }
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class Text : Graphic
	{
		[SerializeField] private string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
	}

	public class Button : Selectable
	{
		[SerializeField] internal Events.UnityEvent m_OnClick = new Events.UnityEvent();
		// Set by a pointer down; a click is sent on the pointer up only while it is still set.
		internal bool m_pressed;

		private void OnDisable() { m_pressed = false; }
	}

	public class Slider : Selectable
	{
		[SerializeField] private float m_Value;

		public float value { get { return m_Value; } set { m_Value = value; } }
	}

	public class ScrollRect : UIBehaviour
	{
		[SerializeField] private float m_VerticalNormalizedPosition = 1f;

		public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = value; } }
	}
}
