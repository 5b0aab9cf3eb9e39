// Stand-in for the Unity engine: UnityEngine.Rect (2D rectangle: x, y, width, height).
using System;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		float _x, _y, _width, _height;

		public Rect(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
		public Rect(Rect source) : this(source._x, source._y, source._width, source._height) { }

		public static Rect zero => new Rect(0f, 0f, 0f, 0f);

		public float x { get => _x; set => _x = value; }
		public float y { get => _y; set => _y = value; }
		public float width { get => _width; set => _width = value; }
		public float height { get => _height; set => _height = value; }
		public Vector2 position { get => new Vector2(_x, _y); set { _x = value.x; _y = value.y; } }
		public Vector2 size { get => new Vector2(_width, _height); set { _width = value.x; _height = value.y; } }
		public Vector2 center
		{
			get => new Vector2(_x + _width / 2f, _y + _height / 2f);
			set { _x = value.x - _width / 2f; _y = value.y - _height / 2f; }
		}
		public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
		/// <summary>
		/// The getter returns the smaller of x and x+width, so a negative width still gives a
		/// proper minimum, and Contains accepts points in such a rect. Unity's xMin returns x as
		/// stored and its xMax returns x+width, so there an inverted rect contains no point.
		/// </summary>
		public float xMin { get => Math.Min(_x, _x + _width); set { float old = xMax; _x = value; _width = old - _x; } }
		public float yMin { get => Math.Min(_y, _y + _height); set { float old = yMax; _y = value; _height = old - _y; } }
		public float xMax { get => Math.Max(_x, _x + _width); set => _width = value - _x; }
		public float yMax { get => Math.Max(_y, _y + _height); set => _height = value - _y; }

		public void Set(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }
		public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));

		public static bool operator ==(Rect a, Rect b) => a.Equals(b);
		public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
		public bool Equals(Rect o) => _x.Equals(o._x) && _y.Equals(o._y) && _width.Equals(o._width) && _height.Equals(o._height);
		public override bool Equals(object obj) => obj is Rect r && Equals(r);
		public override int GetHashCode() => HashCode.Combine(_x, _y, _width, _height);
		public override string ToString() =>
			"(x:" + Mathf.Fmt(_x, "F2") + ", y:" + Mathf.Fmt(_y, "F2") +
			", width:" + Mathf.Fmt(_width, "F2") + ", height:" + Mathf.Fmt(_height, "F2") + ")";
	}
}
