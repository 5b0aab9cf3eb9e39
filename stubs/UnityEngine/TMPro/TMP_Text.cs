// Stand-in for TextMeshPro (Unity package com.unity.textmeshpro): TMP_Text, the base of TextMeshPro, with a simple glyph layout so textInfo, meshInfo vertices and bounds hold real numbers: each
// visible (non-whitespace) character is one quad 0.5 em wide from 0.25 em below the baseline to 0.75 em above it,
// characters advance 0.6 em plus characterSpacing/100 em, lines are 1.2 em apart. Rich-text tags are not shown.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
		Left = 513, Center = 514, Right = 516, Justified = 520,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032,
		BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
		MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100,
		CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196,
		Converted = 65535,
	}

	[Flags]
	public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

	/// <summary>A font asset: a name and the material its glyphs are drawn with.</summary>
	public class TMP_FontAsset : ScriptableObject
	{
		public Material material { get; set; }
	}

	public struct TMP_CharacterInfo
	{
		public char character;
		public int index;
		public int stringLength;
		public bool isVisible;
		public int lineNumber;
		public int vertexIndex;
		public int materialReferenceIndex;
		public float pointSize;
		public float scale;
		public float origin;
		public float xAdvance;
		public float baseLine;
		public float ascender;
		public float descender;
		public Vector3 bottomLeft;
		public Vector3 topLeft;
		public Vector3 topRight;
		public Vector3 bottomRight;
		public Color32 color;
	}

	public struct TMP_MeshInfo
	{
		public Mesh mesh;
		public int vertexCount;
		public Vector3[] vertices;
		public Color32[] colors32;
		public Material material;
	}

	public struct TMP_LineInfo
	{
		public int characterCount;
		public int visibleCharacterCount;
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public float width;
		public float baseline;
		public float ascender;
		public float descender;
	}

	public class TMP_TextInfo
	{
		public TMP_Text textComponent;
		public int characterCount;
		public int spaceCount;
		public int wordCount;
		public int lineCount;
		public int materialCount = 1;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
		public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0], colors32 = new Color32[0] } };

		public TMP_TextInfo() { }
		public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		private static TMP_FontAsset s_DefaultFont;

		private string m_text = "";
		private TMP_FontAsset m_fontAsset;
		private Material m_sharedMaterial;
		[NonSerialized] private Material m_fontMaterial;
		private float m_fontSize = 36f;
		private float m_characterSpacing;
		private float m_lineSpacing;
		private bool m_richText = true;
		private TextAlignmentOptions m_alignment = TextAlignmentOptions.Center;
		[NonSerialized] private bool m_dirty = true;
		[NonSerialized] private readonly TMP_TextInfo m_textInfo;
		[NonSerialized] private Bounds m_bounds;
		[NonSerialized] private Vector2 m_extent;

		protected TMP_Text() { m_textInfo = new TMP_TextInfo(this); }

		/// <summary>Local units per point of font size: 1 on a canvas, 0.1 for world-space TextMeshPro.</summary>
		protected virtual float unitsPerPoint => 1f;

		private static TMP_FontAsset DefaultFont
		{
			get
			{
				if (s_DefaultFont == null)
				{
					s_DefaultFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
					s_DefaultFont.name = "LiberationSans SDF";
					s_DefaultFont.material = new Material { name = "LiberationSans SDF Material" };
				}
				return s_DefaultFont;
			}
		}

		public virtual string text
		{
			get => m_text;
			set { value ??= ""; if (m_text == value) return; m_text = value; MarkDirty(); }
		}

		public void SetText(string sourceText) => text = sourceText;
		public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
		public void SetText(StringBuilder sourceText) => text = sourceText?.ToString();

		public TMP_FontAsset font
		{
			get => m_fontAsset != null ? m_fontAsset : DefaultFont;
			set { if (m_fontAsset == value) return; m_fontAsset = value; m_sharedMaterial = null; m_fontMaterial = null; MarkDirty(); }
		}

		/// <summary>The material shared with the font asset (or the one assigned).</summary>
		public virtual Material fontSharedMaterial
		{
			get => m_sharedMaterial != null ? m_sharedMaterial : font.material;
			set { m_sharedMaterial = value; m_fontMaterial = null; }
		}

		/// <summary>This text's own copy of the shared material, made on first use.</summary>
		public virtual Material fontMaterial
		{
			get
			{
				if (m_fontMaterial == null)
				{
					var shared = fontSharedMaterial;
					m_fontMaterial = shared != null ? new Material(shared) : new Material();
					m_fontMaterial.name = (shared != null ? shared.name : font.name) + " (Instance)";
				}
				return m_fontMaterial;
			}
			set => m_fontMaterial = value;
		}

		public override Material material { get => fontSharedMaterial; set => fontSharedMaterial = value; }

		public float fontSize { get => m_fontSize; set { if (m_fontSize == value) return; m_fontSize = value; MarkDirty(); } }
		public float characterSpacing { get => m_characterSpacing; set { if (m_characterSpacing == value) return; m_characterSpacing = value; MarkDirty(); } }
		public float lineSpacing { get => m_lineSpacing; set { if (m_lineSpacing == value) return; m_lineSpacing = value; MarkDirty(); } }
		/// <summary>
		/// Margin is only stored: Layout never reads it. TextMeshPro instead shrinks the text area
		/// by the margins and lays out again when they change.
		/// </summary>
		public Vector4 margin { get; set; }

		/// <summary>The font color's alpha.</summary>
		public float alpha
		{
			get => color.a;
			set { var c = color; c.a = value; color = c; }
		}

		public Renderer renderer => GetComponent<Renderer>();

		/// <summary>Character, line and mesh data of the last layout (laid out now if the text changed since).</summary>
		public TMP_TextInfo textInfo { get { if (m_dirty) Layout(); return m_textInfo; } }

		/// <summary>Local-space bounds of the mesh's visible glyphs.</summary>
		public Bounds bounds { get { if (m_dirty) Layout(); return m_bounds; } }

		public float preferredWidth { get { if (m_dirty) Layout(); return m_extent.x; } }
		public float preferredHeight { get { if (m_dirty) Layout(); return m_extent.y; } }

		private void MarkDirty() { m_dirty = true; SetVerticesDirty(); SetLayoutDirty(); }

		/// <summary>Lays the text out again, replacing textInfo's characters and mesh vertices.</summary>
		public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) => Layout();

		/// <summary>Takes the (possibly edited) meshInfo vertices as the mesh: bounds follow them.</summary>
		public void UpdateVertexData() => UpdateVertexData(TMP_VertexDataUpdateFlags.All);

		/// <summary>
		/// Only the Vertices flag has an effect, and it just recomputes bounds from meshInfo.
		/// Colors and UVs go nowhere, whereas TextMeshPro uploads the chosen channels to its mesh.
		/// </summary>
		public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
		{
			if ((flags & TMP_VertexDataUpdateFlags.Vertices) != 0) m_bounds = BoundsOf(m_textInfo.meshInfo);
		}

		private static Bounds BoundsOf(TMP_MeshInfo[] meshes)
		{
			bool any = false;
			var min = Vector3.zero;
			var max = Vector3.zero;
			foreach (var m in meshes)
			{
				if (m.vertices == null) continue;
				for (int i = 0; i < m.vertexCount && i < m.vertices.Length; i++)
				{
					var v = m.vertices[i];
					if (!any) { min = max = v; any = true; }
					else { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
				}
			}
			var b = new Bounds();
			if (any) b.SetMinMax(min, max);
			return b;
		}

		/// <summary>
		/// Lines break only at '\n' and are placed around local x = 0 and the computed baseline.
		/// TextMeshPro instead wraps to the RectTransform's width and aligns within its rect, using
		/// real glyph metrics and kerning.
		/// </summary>
		private void Layout()
		{
			string shown = m_richText ? Text.StripTags(m_text) : m_text;
			float em = m_fontSize * unitsPerPoint;
			float advance = em * 0.6f + m_characterSpacing * 0.01f * em;
			float glyphWidth = em * 0.5f;
			float glyphInset = em * 0.05f;
			float ascender = em * 0.75f;
			float descender = -em * 0.25f;
			float lineHeight = em * 1.2f + m_lineSpacing * 0.01f * em;

			string[] lines = shown.Split('\n');
			int h = (int)m_alignment & 0xFF;
			int v = (int)m_alignment & 0xFF00;
			float blockHeight = (lines.Length - 1) * lineHeight + ascender - descender;
			float firstBaseline;
			switch (v)
			{
				case 256: firstBaseline = -ascender; break;                                  // top edge at 0
				case 1024: firstBaseline = blockHeight - ascender; break;                    // bottom edge at 0
				case 2048: firstBaseline = 0f; break;                                        // first baseline at 0
				// Midline and Capline alignments also take this centred branch, whereas
				// TextMeshPro gives them their own vertical placement.
				default: firstBaseline = blockHeight * 0.5f - ascender; break;               // centred
			}

			var chars = new List<TMP_CharacterInfo>(shown.Length);
			var lineInfos = new List<TMP_LineInfo>(lines.Length);
			var verts = new List<Vector3>(shown.Length * 4);
			Color32 c32 = color;
			float widest = 0f;
			int spaces = 0, words = 0, index = 0;
			for (int l = 0; l < lines.Length; l++)
			{
				string line = lines[l];
				float width = line.Length * advance;
				widest = Math.Max(widest, width);
				// Only the centre (2) and right (4) bits move a line. Justified (8) falls through
				// to left alignment, so its lines are not stretched as TextMeshPro would stretch
				// them.
				float x = (h & 2) != 0 ? -width * 0.5f : (h & 4) != 0 ? -width : 0f;
				float baseline = firstBaseline - l * lineHeight;
				var li = new TMP_LineInfo { firstCharacterIndex = index, width = width, baseline = baseline, ascender = baseline + ascender, descender = baseline + descender };
				bool inWord = false;
				for (int i = 0; i <= line.Length; i++)
				{
					// The '\n' ending each line but the last is a character too (invisible).
					if (i == line.Length && l == lines.Length - 1) break;
					char ch = i < line.Length ? line[i] : '\n';
					bool visible = !char.IsWhiteSpace(ch) && !char.IsControl(ch);
					if (char.IsWhiteSpace(ch)) { spaces += ch == ' ' ? 1 : 0; inWord = false; }
					else if (!inWord) { words++; inWord = true; }
					var ci = new TMP_CharacterInfo
					{
						character = ch, index = index, stringLength = 1, isVisible = visible, lineNumber = l,
						vertexIndex = verts.Count, materialReferenceIndex = 0, pointSize = m_fontSize, scale = unitsPerPoint,
						origin = x, xAdvance = x + advance, baseLine = baseline,
						ascender = baseline + ascender, descender = baseline + descender, color = c32,
						bottomLeft = new Vector3(x + glyphInset, baseline + descender, 0f),
						topLeft = new Vector3(x + glyphInset, baseline + ascender, 0f),
						topRight = new Vector3(x + glyphInset + glyphWidth, baseline + ascender, 0f),
						bottomRight = new Vector3(x + glyphInset + glyphWidth, baseline + descender, 0f),
					};
					if (visible)
					{
						verts.Add(ci.bottomLeft);
						verts.Add(ci.topLeft);
						verts.Add(ci.topRight);
						verts.Add(ci.bottomRight);
						li.visibleCharacterCount++;
					}
					chars.Add(ci);
					li.characterCount++;
					index++;
					if (i < line.Length) x += advance;
				}
				li.lastCharacterIndex = index - 1;
				lineInfos.Add(li);
			}

			var colors = new Color32[verts.Count];
			for (int i = 0; i < colors.Length; i++) colors[i] = c32;
			m_textInfo.characterCount = chars.Count;
			m_textInfo.characterInfo = chars.ToArray();
			m_textInfo.lineInfo = lineInfos.ToArray();
			m_textInfo.lineCount = shown.Length == 0 ? 0 : lines.Length;
			m_textInfo.spaceCount = spaces;
			m_textInfo.wordCount = words;
			m_textInfo.materialCount = 1;
			// The mesh field stays null here, whereas TextMeshPro's meshInfo holds the Mesh that
			// these vertices are uploaded to.
			m_textInfo.meshInfo = new[] { new TMP_MeshInfo { vertices = verts.ToArray(), vertexCount = verts.Count, colors32 = colors, material = fontSharedMaterial } };
			m_bounds = BoundsOf(m_textInfo.meshInfo);
			m_extent = shown.Length == 0 ? Vector2.zero : new Vector2(widest, blockHeight);
			m_dirty = false;
		}
	}
}
