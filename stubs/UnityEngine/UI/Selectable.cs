// Stand-in for the Unity engine: UnityEngine.UI.Selectable (interactable, CanvasGroup-aware IsInteractable, select on
// pointer down), ColorBlock, Navigation, and Button (onClick on a click while active and interactable).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Holds Selectable, Button and their settings, but colors and transition are only stored: no
	/// tint or sprite swap is ever applied on hover, press or selection, unlike Unity, which
	/// updates the target graphic for each state.
	/// </summary>
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color selectedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = new Color(1f, 1f, 1f, 1f),
			highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
			pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
			selectedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
			disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5f),
			colorMultiplier = 1f,
			fadeDuration = 0.1f,
		};
	}

	[Serializable]
	public struct Navigation
	{
		[Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
		public Mode mode { get; set; }
		public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		private static readonly List<Selectable> s_Selectables = new List<Selectable>();

		private bool m_Interactable = true;

		public bool interactable
		{
			get => m_Interactable;
			set { if (m_Interactable == value) return; m_Interactable = value; if (!value && EventSystem.GetSelected(EventSystem.current) == gameObject) EventSystem.SetSelected(EventSystem.current, null, new BaseEventData(EventSystem.current)); }
		}

		public Graphic targetGraphic { get; set; }
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		public Transition transition { get; set; } = Transition.ColorTint;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public Navigation navigation { get; set; } = Navigation.defaultNavigation;
		public Animator animator => GetComponent<Animator>();

		protected bool isPointerInside { get; private set; }
		protected bool isPointerDown { get; private set; }
		protected bool hasSelection { get; private set; }

		protected override void Awake()
		{
			if (targetGraphic == null) targetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable() { if (!s_Selectables.Contains(this)) s_Selectables.Add(this); }

		protected override void OnDisable()
		{
			s_Selectables.Remove(this);
			isPointerDown = false;
			isPointerInside = false;
		}

		/// <summary>interactable, and no enabled CanvasGroup on this object or its parents (up to one that ignores parent
		/// groups) has interactable off.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) stop = true;
				}
				if (stop) break;
			}
			return true;
		}

		/// <summary>Makes this the event system's selected object (unless a selection is already in progress).</summary>
		public virtual void Select()
		{
			// Unlike Unity, which returns when there is no current EventSystem, this goes on to
			// EventSystem.SetSelected with a null system.
			if (EventSystem.current != null && EventSystem.current.alreadySelecting) return;
			EventSystem.SetSelected(EventSystem.current, gameObject, new BaseEventData(EventSystem.current));
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && navigation.mode != Navigation.Mode.None)
				EventSystem.SetSelected(EventSystem.current, gameObject, eventData);
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			isPointerDown = false;
		}

		public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
		public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		private void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) => Press();
	}
}
