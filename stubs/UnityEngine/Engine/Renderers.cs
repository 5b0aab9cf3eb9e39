// Stand-in for the Unity engine: Renderer, SpriteRenderer and MeshRenderer (they keep
// what they are given; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _shared = new Material[0];
		[NonSerialized] bool _instanced;   // a copy reading .material gets its own instance
		bool _enabled = true;

		public Renderer() { }

		public bool enabled { get => _enabled; set => _enabled = value; }
		/// <summary>
		/// Here visibility follows only the enabled flag and whether the GameObject is active in
		/// the hierarchy; in Unity, isVisible is true only while some camera actually renders the
		/// renderer.
		/// </summary>
		public bool isVisible => _enabled && gameObject != null && gameObject.activeInHierarchy;
		public string sortingLayerName { get; set; } = "Default";

		public Material sharedMaterial
		{
			get => _shared.Length > 0 ? _shared[0] : null;
			set { if (_shared.Length == 0) _shared = new Material[1]; _shared[0] = value; _instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get => (Material[])_shared.Clone();
			set { _shared = value != null ? (Material[])value.Clone() : new Material[0]; _instanced = false; }
		}

		// Reading material gives this renderer its own copy (made once), like Unity.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; _instanced = true; }
		}

		public Material[] materials
		{
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; _instanced = true; }
		}

		void Instance()
		{
			if (_instanced) return;
			if (_shared.Length == 0) _shared = new Material[] { new Material { name = "Default-Material" } };
			for (int i = 0; i < _shared.Length; i++)
				if (_shared[i]) _shared[i] = new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
			_instanced = true;
		}

		/// <summary>
		/// Here bounds is an empty box at the transform position; Unity's renderer bounds enclose
		/// the geometry it draws, such as the mesh of a MeshRenderer.
		/// </summary>
		public virtual Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public SpriteRenderer() { }

		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 size { get; set; }

		public override Bounds bounds
		{
			get
			{
				Vector3 pos = transform != null ? transform.position : Vector3.zero;
				if (!sprite) return new Bounds(pos, Vector3.zero);
				Bounds b = sprite.bounds;
				Vector3 s = transform != null ? transform.lossyScale : Vector3.one;
				return new Bounds(pos + Vector3.Scale(b.center, s), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), 0f));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		public MeshRenderer() { }
	}
}
