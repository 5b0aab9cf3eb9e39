// Stand-in for the Unity engine: UnityEngine.UI.Image and RawImage (sprite/texture holders; SetNativeSize sizes the
// RectTransform to the sprite's pixel size when the sprite has one).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		private Sprite m_Sprite;
		private Sprite m_OverrideSprite;
		private float m_FillAmount = 1f;

		public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }

		/// <summary>A sprite shown in place of sprite (for transitions); reads back as sprite when none is set.</summary>
		public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set { m_OverrideSprite = value; SetAllDirty(); } }

		public Type type { get; set; } = Type.Simple;
		public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }

		public override void SetNativeSize()
		{
			var s = overrideSprite;
			var rt = rectTransform;
			if (s == null || rt == null) return;
			var r = s.rect;
			// A blank placeholder sprite has no pixel size; keep the authored size then.
			if (r.width <= 0f || r.height <= 0f) return;
			rt.sizeDelta = new Vector2(r.width, r.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		private Texture m_Texture;

		public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetMaterialDirty(); } }

		/// <summary>The part of the texture shown, in 0..1 texture coordinates.</summary>
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public override void SetNativeSize()
		{
			var rt = rectTransform;
			if (m_Texture == null || rt == null || m_Texture.width <= 0 || m_Texture.height <= 0) return;
			rt.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
		}
	}
}
