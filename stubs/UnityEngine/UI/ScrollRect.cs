// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect and Scrollbar. The scroll position is the
// content's anchoredPosition inside the viewport (content anchored at its top-left, as scroll lists are): a drag or
// a normalized position moves it; with no room to scroll the normalized position is only kept.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		private Vector2 m_Normalized = new Vector2(0f, 1f);
		private Scrollbar m_HorizontalScrollbar;
		private Scrollbar m_VerticalScrollbar;

		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 velocity { get; set; }
		public bool isDragging { get; private set; }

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

		protected override void OnDisable() { isDragging = false; velocity = Vector2.zero; base.OnDisable(); }
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		private float m_Value;
		private float m_Size = 0.2f;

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
}
