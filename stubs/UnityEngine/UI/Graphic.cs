// Stand-in for the Unity engine: UnityEngine.UI.Graphic and MaskableGraphic (color, material, raycastTarget; nothing
// is drawn, so the dirty/rebuild calls do nothing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_DefaultGraphicMaterial;
		private Material m_Material;
		private Color m_Color = Color.white;

		/// <summary>The material used when none is assigned (one shared blank material).</summary>
		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultGraphicMaterial == null) s_DefaultGraphicMaterial = new Material { name = "Default UI Material" };
				return s_DefaultGraphicMaterial;
			}
		}
		public virtual Material defaultMaterial => defaultGraphicMaterial;

		public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }

		/// <summary>The assigned material, or the default one when none is assigned (never null).</summary>
		public virtual Material material
		{
			get => m_Material != null ? m_Material : defaultMaterial;
			set { m_Material = value; SetMaterialDirty(); }
		}

		public int depth => -1;

		public RectTransform rectTransform => GetComponent<RectTransform>();

		/// <summary>The Canvas this graphic is drawn under (nearest in the parents), or null.</summary>
		public Canvas canvas => GetComponentInParent<Canvas>();

		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
