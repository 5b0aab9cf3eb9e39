// Stand-in for TextMeshPro (Unity package com.unity.textmeshpro): TextMeshPro (world-space text drawn by a
// MeshRenderer, 0.1 units per point) and TMP_SubMesh.
using UnityEngine;

namespace TMPro
{
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(RectTransform))]
	public class TextMeshPro : TMP_Text
	{
		protected override float unitsPerPoint => 0.1f;

		/// <summary>The extra meshes for characters drawn with other materials (child TMP_SubMesh objects).</summary>
		public TMP_SubMesh[] SubMeshes => GetComponentsInChildren<TMP_SubMesh>(true);
	}

	/// <summary>A child mesh of a TextMeshPro drawing the characters that use another material.</summary>
	public class TMP_SubMesh : MonoBehaviour
	{
		public Material sharedMaterial { get; set; }
		public Material material { get => sharedMaterial; set => sharedMaterial = value; }
		public Renderer renderer => GetComponent<Renderer>();
	}
}
