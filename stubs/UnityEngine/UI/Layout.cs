// Stand-in for the Unity engine: UnityEngine.UI layout components (LayoutGroup and its horizontal/vertical/grid kinds,
// LayoutElement, ContentSizeFitter, LayoutRebuilder), Mask, RectMask2D and UnityEngine.RectOffset. Plain holders of
// their settings: nothing is laid out or clipped.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal => left + right;
		public int vertical => top + bottom;
		public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
		public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;
		public RectTransform rectTransform => GetComponent<RectTransform>();
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
		public bool childForceExpandWidth { get; set; } = true;
		public bool childForceExpandHeight { get; set; } = true;
		public bool childControlWidth { get; set; } = true;
		public bool childControlHeight { get; set; } = true;
		public bool childScaleWidth { get; set; }
		public bool childScaleHeight { get; set; }
		public bool reverseArrangement { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
		public enum Axis { Horizontal, Vertical }
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		private int m_ConstraintCount = 2;

		public Corner startCorner { get; set; } = Corner.UpperLeft;
		public Axis startAxis { get; set; } = Axis.Horizontal;
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; } = Vector2.zero;
		public Constraint constraint { get; set; } = Constraint.Flexible;
		public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout { get; set; }
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
		public float flexibleWidth { get; set; } = -1f;
		public float flexibleHeight { get; set; } = -1f;
		public int layoutPriority { get; set; } = 1;
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit { get; set; } = FitMode.Unconstrained;
		public FitMode verticalFit { get; set; } = FitMode.Unconstrained;
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic { get; set; } = true;
		public RectTransform rectTransform => GetComponent<RectTransform>();
		public Graphic graphic => GetComponent<Graphic>();
		public virtual bool MaskEnabled() => IsActive() && graphic != null;
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class RectMask2D : UIBehaviour
	{
		public Vector4 padding { get; set; }
		public RectTransform rectTransform => GetComponent<RectTransform>();
	}
}
