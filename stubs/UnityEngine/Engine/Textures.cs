// Stand-in for the Unity engine: Texture, Texture2D and Sprite assets (sizes and pixels kept in memory, nothing drawn).
using System;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		protected int _width, _height;
		public Texture() { }
		public virtual int width { get => _width; set => _width = value; }
		public virtual int height { get => _height; set => _height = value; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;

		public Texture2D() { }
		public Texture2D(int width, int height) { _width = width; _height = height; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		Color[] Pixels()
		{
			int n = Math.Max(0, _width) * Math.Max(0, _height);
			if (_pixels == null || _pixels.Length != n) _pixels = new Color[n];
			return _pixels;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= _width || y >= _height) return;
			Pixels()[y * _width + x] = color;
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height) { _width = width; _height = height; _pixels = null; return true; }

		// Reads the size from PNG or JPEG data; pixels are not decoded (nothing is drawn).
		public bool LoadImage(byte[] data)
		{
			if (!ImageSize(data, out int w, out int h))
			{
				// Unity shows an 8x8 "unknown image" texture for data it cannot read.
				_width = 8; _height = 8; _pixels = null;
				return false;
			}
			_width = w; _height = h; _pixels = null;
			return true;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			// PNG: 8-byte signature, then the IHDR chunk with big-endian width and height.
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			// JPEG: walk the segments to the first start-of-frame marker.
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		static Color[] Filled(int n, Color c) { var a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }
	}

	public enum SpriteMeshType { FullRect = 0, Tight = 1 }

	public class Sprite : Object
	{
		Texture2D _texture;

		public Sprite() { }

		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }

		// A blank sprite (a placeholder for scene data) gets a blank texture of its own.
		public Texture2D texture
		{
			get
			{
				if (ReferenceEquals(_texture, null)) _texture = new Texture2D(0, 0) { name = name };
				return _texture;
			}
		}

		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(rect.width, rect.height) / pixelsPerUnit;
				Vector2 center = new Vector2(rect.width / 2f - pivot.x, rect.height / 2f - pivot.y) / pixelsPerUnit;
				return new Bounds(center, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) =>
			Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);

		// pivot is given relative to the rect (0..1) and kept in pixels, like Unity's Sprite.pivot.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (ReferenceEquals(texture, null)) { Debug.LogError("Sprite.Create: texture is null"); return null; }
			return new Sprite
			{
				_texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f,
				border = border,
			};
		}
	}
}
