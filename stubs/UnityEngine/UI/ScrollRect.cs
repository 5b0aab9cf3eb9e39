// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect, Scrollbar and Slider. The scroll position is the
// content's anchoredPosition inside the viewport (content anchored at its top-left, as scroll lists are): a drag or
// a normalized position moves it; with no room to scroll the normalized position is only kept.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		private Vector2 m_Normalized = new Vector2(0f, 1f);
		private Scrollbar m_HorizontalScrollbar;
		private Scrollbar m_VerticalScrollbar;

		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public float elasticity { get; set; } = 0.1f;
		public bool inertia { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;
		public float scrollSensitivity { get; set; } = 1f;
		public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
		public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
		public float horizontalScrollbarSpacing { get; set; }
		public float verticalScrollbarSpacing { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 velocity { get; set; }
		public bool isDragging { get; private set; }

		public Scrollbar horizontalScrollbar
		{
			get => m_HorizontalScrollbar;
			set
			{
				if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalFromBar);
				m_HorizontalScrollbar = value;
				if (value != null) { value.onValueChanged.AddListener(SetHorizontalFromBar); value.SetValueWithoutNotify(horizontalNormalizedPosition); }
			}
		}

		public Scrollbar verticalScrollbar
		{
			get => m_VerticalScrollbar;
			set
			{
				if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalFromBar);
				m_VerticalScrollbar = value;
				if (value != null) { value.onValueChanged.AddListener(SetVerticalFromBar); value.SetValueWithoutNotify(verticalNormalizedPosition); }
			}
		}

		// Listeners are not cloned with the object: hook the scrollbars again when enabled.
		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_HorizontalScrollbar != null) { m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalFromBar); m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalFromBar); }
			if (m_VerticalScrollbar != null) { m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalFromBar); m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalFromBar); }
		}

		private void SetHorizontalFromBar(float v) => horizontalNormalizedPosition = v;
		private void SetVerticalFromBar(float v) => verticalNormalizedPosition = v;

		private RectTransform viewRect => viewport != null ? viewport : GetComponent<RectTransform>();

		// How far the content can move on each axis (0 when it fits in the viewport).
		private Vector2 Hidden()
		{
			if (content == null || viewRect == null) return Vector2.zero;
			var c = content.rect;
			var v = viewRect.rect;
			return new Vector2(Math.Max(0f, c.width - v.width), Math.Max(0f, c.height - v.height));
		}

		/// <summary>0 = left edge shown, 1 = right edge shown.</summary>
		public float horizontalNormalizedPosition
		{
			get { var h = Hidden(); return h.x > 0f ? -content.anchoredPosition.x / h.x : m_Normalized.x; }
			set => SetNormalized(0, value);
		}

		/// <summary>0 = bottom shown, 1 = top shown.</summary>
		public float verticalNormalizedPosition
		{
			get { var h = Hidden(); return h.y > 0f ? 1f - content.anchoredPosition.y / h.y : m_Normalized.y; }
			set => SetNormalized(1, value);
		}

		public Vector2 normalizedPosition
		{
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
		}

		private void SetNormalized(int axis, float value)
		{
			var before = normalizedPosition;
			var h = Hidden();
			if (axis == 0)
			{
				m_Normalized.x = value;
				if (h.x > 0f) { var p = content.anchoredPosition; p.x = -value * h.x; content.anchoredPosition = p; }
			}
			else
			{
				m_Normalized.y = value;
				if (h.y > 0f) { var p = content.anchoredPosition; p.y = (1f - value) * h.y; content.anchoredPosition = p; }
			}
			if (normalizedPosition != before) Changed();
		}

		private void Changed()
		{
			var n = normalizedPosition;
			if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(n.x);
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(n.y);
			onValueChanged.Invoke(n);
		}

		// Moves the content by delta on the enabled axes; Clamped and Elastic stop at the edges.
		private void MoveContent(Vector2 delta)
		{
			if (content == null) return;
			if (!horizontal) delta.x = 0f;
			if (!vertical) delta.y = 0f;
			if (delta == Vector2.zero) return;
			var p = content.anchoredPosition + delta;
			if (movementType != MovementType.Unrestricted)
			{
				var h = Hidden();
				p.x = Mathf.Clamp(p.x, -h.x, 0f);
				p.y = Mathf.Clamp(p.y, 0f, h.y);
			}
			if (p == content.anchoredPosition) return;
			content.anchoredPosition = p;
			var hid = Hidden();
			if (hid.x > 0f) m_Normalized.x = -p.x / hid.x;
			if (hid.y > 0f) m_Normalized.y = 1f - p.y / hid.y;
			Changed();
		}

		public virtual void StopMovement() => velocity = Vector2.zero;

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) velocity = Vector2.zero; }

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			isDragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!isDragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			MoveContent(eventData.delta);
			float dt = Time.unscaledDeltaTime > 0f ? Time.unscaledDeltaTime : 1f / 30f;
			velocity = eventData.delta / dt;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			isDragging = false;
			if (!inertia) velocity = Vector2.zero;
		}

		/// <summary>A wheel turn up (positive y) shows what is above.</summary>
		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive()) return;
			var d = data.scrollDelta;
			if (vertical && !horizontal && Math.Abs(d.x) > Math.Abs(d.y)) d.y = d.x;
			if (horizontal && !vertical && Math.Abs(d.y) > Math.Abs(d.x)) d.x = d.y;
			MoveContent(new Vector2(-d.x, -d.y) * scrollSensitivity);
		}

		protected override void OnDisable() { isDragging = false; velocity = Vector2.zero; base.OnDisable(); }
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		private float m_Value;
		private float m_Size = 0.2f;

		public RectTransform handleRect { get; set; }
		public Direction direction { get; set; } = Direction.LeftToRight;
		public int numberOfSteps { get; set; }
		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
		public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }

		/// <summary>Position in 0..1 (snapped to numberOfSteps when above 1); a new value raises onValueChanged.</summary>
		public float value { get => m_Value; set => Set(value, true); }

		public void SetValueWithoutNotify(float input) => Set(input, false);

		private void Set(float input, bool sendCallback)
		{
			input = Mathf.Clamp01(input);
			if (numberOfSteps > 1) input = Mathf.Round(input * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (m_Value == input) return;
			m_Value = input;
			if (sendCallback) onValueChanged.Invoke(m_Value);
		}
	}

	public class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		private float m_MinValue;
		private float m_MaxValue = 1f;
		private float m_Value;

		public RectTransform fillRect { get; set; }
		public RectTransform handleRect { get; set; }
		public Direction direction { get; set; } = Direction.LeftToRight;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public bool wholeNumbers { get; set; }

		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }

		/// <summary>Kept within minValue..maxValue (rounded when wholeNumbers); a new value raises onValueChanged.</summary>
		public virtual float value { get => wholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }

		public float normalizedValue
		{
			get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
			set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
		}

		public virtual void SetValueWithoutNotify(float input) => Set(input, false);

		private void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
			if (wholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) onValueChanged.Invoke(v);
		}
	}
}
