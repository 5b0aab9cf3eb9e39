// Stand-in for the Unity engine: UnityEngine.UI layout components (LayoutGroup and its horizontal/vertical/grid kinds,
// LayoutElement) and Mask. Plain holders of their settings: nothing is laid out or clipped.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectTransform rectTransform => GetComponent<RectTransform>();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; } = Vector2.zero;
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class Mask : UIBehaviour
	{
		public RectTransform rectTransform => GetComponent<RectTransform>();
	}
}
