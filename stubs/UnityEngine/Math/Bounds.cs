// Stand-in for the Unity engine: UnityEngine.Bounds (axis-aligned box: center and extents).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Encapsulate, Expand, Intersects, IntersectRay, ClosestPoint and SqrDistance are
	/// absent from this stub.
	/// </summary>
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 _center;
		Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

		public Vector3 center { get => _center; set => _center = value; }
		public Vector3 extents { get => _extents; set => _extents = value; }
		public Vector3 size { get => _extents * 2f; set => _extents = value * 0.5f; }
		public Vector3 min { get => _center - _extents; set => SetMinMax(value, max); }
		public Vector3 max { get => _center + _extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max) { _extents = (max - min) * 0.5f; _center = min + _extents; }
		public bool Contains(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}

		public static bool operator ==(Bounds a, Bounds b) => a._center == b._center && a._extents == b._extents;
		public static bool operator !=(Bounds a, Bounds b) => !(a == b);
		public bool Equals(Bounds o) => _center.Equals(o._center) && _extents.Equals(o._extents);
		public override bool Equals(object obj) => obj is Bounds b && Equals(b);
		public override int GetHashCode() => HashCode.Combine(_center, _extents);
		public override string ToString() => "Center: " + _center + ", Extents: " + _extents;
	}
}
