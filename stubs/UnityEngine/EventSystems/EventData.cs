// Stand-in for the Unity engine: UnityEngine.EventSystems event data (AbstractEventData, BaseEventData, PointerEventData).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual bool used => m_Used;
		public virtual void Use() => m_Used = true;
		public virtual void Reset() => m_Used = false;
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

		/// <summary>The event system's selected object (kept by EventSystem even when no EventSystem component exists).</summary>
		public GameObject selectedObject
		{
			// With no EventSystem, this falls back to the shared static selection; Unity's
			// BaseEventData reads and sets the selection through its EventSystem, so a null one
			// would throw there.
			get => EventSystem.GetSelected(m_EventSystem);
			set => EventSystem.SetSelected(m_EventSystem, value, this);
		}
	}

	/// <summary>A hit of the stand-in's raycast: the object the pointer is over.</summary>
	public struct RaycastResult
	{
		public GameObject gameObject;
		public float distance;
		public Vector3 worldPosition;
		public Vector2 screenPosition;
		public void Clear() => this = default;
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerEnter { get; set; }
		public GameObject lastPress { get; private set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerClick { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public List<GameObject> hovered = new List<GameObject>();
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; } = -1;
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public bool useDragThreshold { get; set; } = true;
		public bool dragging { get; set; }
		public InputButton button { get; set; }

		private GameObject m_PointerPress;
		public GameObject pointerPress
		{
			get => m_PointerPress;
			set { if (m_PointerPress != value) { lastPress = m_PointerPress; m_PointerPress = value; } }
		}

		public override string ToString() => $"<b>Position</b>: {position}\n<b>delta</b>: {delta}\n<b>button</b>: {button}\n<b>pointerPress</b>: {pointerPress}";
	}
}
