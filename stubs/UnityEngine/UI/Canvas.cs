// Stand-in for the Unity engine: UnityEngine.Canvas, UnityEngine.CanvasGroup and RenderMode (plain holders; a
// CanvasGroup's interactable/blocksRaycasts are honoured by Selectable.IsInteractable and EventSystem.SimulateClick).
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public float scaleFactor = 1f;
		public string sortingLayerName = "Default";

		/// <summary>True when no Canvas sits above this one.</summary>
		public bool isRootCanvas
		{
			get
			{
				for (var t = transform.parent; t != null; t = t.parent)
					if (t.GetComponent<Canvas>() != null) return false;
				return true;
			}
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		private float m_Alpha = 1f;

		/// <summary>Opacity of the group's graphics, kept in 0..1.</summary>
		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}
}
