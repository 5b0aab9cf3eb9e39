// Stand-in for the Unity engine: asset types without art (Material, Shader, Font, AudioClip, AnimationClip, Mesh).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
		static readonly List<string> _idNames = new List<string>();

		public Shader() { }

		// Every shader name resolves (there are no shader files): the same Shader for the same name.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (_found)
			{
				if (!_found.TryGetValue(name, out Shader s) || !s) _found[name] = s = new Shader { name = name };
				return s;
			}
		}

		internal static string IDToName(int id)
		{
			lock (_ids) return id >= 1 && id <= _idNames.Count ? _idNames[id - 1] : "#" + id;
		}
	}

	// Keeps every value it is given, by property name.
	public class Material : Object
	{
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
		readonly HashSet<string> _keywords = new HashSet<string>();
		int _renderQueue = -1;

		public Material() { }

		public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }

		public Material(Material source)
		{
			if (ReferenceEquals(source, null)) return;
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

		static string N(int id) => Shader.IDToName(id);

		public void SetFloat(string name, float value) => _floats[name] = value;
		public void SetFloat(int nameID, float value) => SetFloat(N(nameID), value);
		public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;
		public float GetFloat(int nameID) => GetFloat(N(nameID));
		public void SetInt(string name, int value) => _ints[name] = value;
		public void SetInt(int nameID, int value) => SetInt(N(nameID), value);
		public int GetInt(string name) => _ints.TryGetValue(name, out int v) ? v : (int)GetFloat(name);
		public int GetInt(int nameID) => GetInt(N(nameID));
		public void SetColor(string name, Color value) => _colors[name] = value;
		public void SetColor(int nameID, Color value) => SetColor(N(nameID), value);
		public Color GetColor(string name) => _colors.TryGetValue(name, out Color c) ? c : (name == "_Color" ? Color.white : Color.clear);
		public Color GetColor(int nameID) => GetColor(N(nameID));
		public void SetTextureOffset(string name, Vector2 value) => _offsets[name] = value;
		public void SetTextureOffset(int nameID, Vector2 value) => SetTextureOffset(N(nameID), value);

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (var p in mat._floats) _floats[p.Key] = p.Value;
			foreach (var p in mat._ints) _ints[p.Key] = p.Value;
			foreach (var p in mat._colors) _colors[p.Key] = p.Value;
			foreach (var p in mat._vectors) _vectors[p.Key] = p.Value;
			foreach (var p in mat._textures) _textures[p.Key] = p.Value;
			foreach (var p in mat._offsets) _offsets[p.Key] = p.Value;
			foreach (var p in mat._scales) _scales[p.Key] = p.Value;
			foreach (var k in mat._keywords) _keywords.Add(k);
			_renderQueue = mat._renderQueue;
		}

		// Instantiate(material) gives its own property tables, not shared ones.
		protected override Object CloneAsset()
		{
			var m = new Material(this);
			return m;
		}
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public int fontSize { get; set; } = 16;
		public Material material { get; set; }
	}

	public class AudioClip : Object
	{
		public AudioClip() { }

		// Stand-in: no sound data; the prefab data that lists a clip sets its length in seconds.
		public float length { get; private set; }
	}

	public class AnimationClip : Object
	{
		public AnimationClip() { }

		// Stand-in: there are no curves to measure, so the length is set by whoever builds the clip.
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class Mesh : Object
	{
		public Mesh() { }
		public Vector3[] vertices { get; set; } = new Vector3[0];
		/// <summary>
		/// No index check is made against vertexCount here, while Unity logs an error and rejects
		/// triangles that point past the last vertex.
		/// </summary>
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		/// <summary>
		/// colors and colors32 are separate arrays here, so setting one leaves the other as it was;
		/// in Unity both read and write the same vertex color data.
		/// </summary>
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int vertexCount => vertices.Length;
		/// <summary>
		/// Assigning vertices or triangles leaves bounds as last set, default Bounds if never set,
		/// whereas Unity recalculates the bounds when triangles are assigned.
		/// </summary>
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; }
	}
}
