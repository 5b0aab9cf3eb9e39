// Stand-in for the Unity engine: UnityEngine.Color (RGBA float colour struct) and Color32 (RGBA byte colour struct).
using System;

namespace UnityEngine
{
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		/// <summary>
		/// Only five of Unity's named colours exist here; green, yellow, cyan, magenta, gray and
		/// grey are absent.
		/// </summary>
		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);
		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);

		public float this[int index]
		{
			get => index switch { 0 => r, 1 => g, 2 => b, 3 => a, _ => throw new IndexOutOfRangeException("Invalid Color index!") };
			set { switch (index) { case 0: r = value; break; case 1: g = value; break; case 2: b = value; break; case 3: a = value; break; default: throw new IndexOutOfRangeException("Invalid Color index!"); } }
		}

		/// <summary>
		/// Unity's RGBToHSV, HSVToRGB, grayscale, linear and gamma members are absent from this
		/// stub.
		/// </summary>
		public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Color LerpUnclamped(Color a, Color b, float t) =>
			new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

		public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
		public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		public static Color operator *(Color a, float f) => new Color(a.r * f, a.g * f, a.b * f, a.a * f);
		public static Color operator *(float f, Color a) => a * f;
		public static Color operator /(Color a, float f) => new Color(a.r / f, a.g / f, a.b / f, a.a / f);
		public static bool operator ==(Color a, Color b) => (Vector4)a == (Vector4)b;
		public static bool operator !=(Color a, Color b) => !(a == b);
		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

		public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
		public override bool Equals(object obj) => obj is Color c && Equals(c);
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
		public override string ToString() =>
			"RGBA(" + Mathf.Fmt(r, "F3") + ", " + Mathf.Fmt(g, "F3") + ", " +
			Mathf.Fmt(b, "F3") + ", " + Mathf.Fmt(a, "F3") + ")";
	}

	/// <summary>
	/// Unity's Color32 also has LerpUnclamped and an indexer, which are absent here.
	/// </summary>
	public struct Color32 : IEquatable<Color32>
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		static byte ToByte(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);

		public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

		public static Color32 Lerp(Color32 a, Color32 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
		}

		public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
		public override bool Equals(object obj) => obj is Color32 c && Equals(c);
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
		public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
	}
}
