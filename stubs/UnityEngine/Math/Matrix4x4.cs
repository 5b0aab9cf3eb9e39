// Stand-in for the Unity engine: UnityEngine.Matrix4x4 (4x4 transform matrix, fields mRowCol).
using System;

namespace UnityEngine
{
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 zero => new Matrix4x4();
		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

		public float this[int row, int column]
		{
			get => this[row + column * 4];
			set => this[row + column * 4] = value;
		}

		// Column-major flat index, as in Unity.
		public float this[int index]
		{
			get => index switch
			{
				0 => m00, 1 => m10, 2 => m20, 3 => m30, 4 => m01, 5 => m11, 6 => m21, 7 => m31,
				8 => m02, 9 => m12, 10 => m22, 11 => m32, 12 => m03, 13 => m13, 14 => m23, 15 => m33,
				_ => throw new IndexOutOfRangeException("Invalid matrix index!")
			};
			set
			{
				switch (index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Quaternion.ToMatrix(q, out float r00, out float r01, out float r02, out float r10, out float r11, out float r12,
				out float r20, out float r21, out float r22);
			return new Matrix4x4
			{
				m00 = r00 * s.x, m01 = r01 * s.y, m02 = r02 * s.z, m03 = pos.x,
				m10 = r10 * s.x, m11 = r11 * s.y, m12 = r12 * s.z, m13 = pos.y,
				m20 = r20 * s.x, m21 = r21 * s.y, m22 = r22 * s.z, m23 = pos.z,
				m33 = 1f,
			};
		}

		public static Matrix4x4 Rotate(Quaternion q) => TRS(Vector3.zero, q, Vector3.one);
		public static Matrix4x4 Scale(Vector3 v) => TRS(Vector3.zero, Quaternion.identity, v);

		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
			m00 * p.x + m01 * p.y + m02 * p.z + m03,
			m10 * p.x + m11 * p.y + m12 * p.z + m13,
			m20 * p.x + m21 * p.y + m22 * p.z + m23);

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					float sum = 0f;
					for (int k = 0; k < 4; k++) sum += a[i, k] * b[k, j];
					r[i, j] = sum;
				}
			return r;
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v) => new Vector4(
			m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
			m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
			m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
			m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);

		public bool Equals(Matrix4x4 o)
		{
			for (int i = 0; i < 16; i++) if (!this[i].Equals(o[i])) return false;
			return true;
		}

		/// <summary>
		/// Compares every component exactly, the same as Equals. Unity's == instead compares each
		/// column with Vector4's ==, so there matrices that differ only by tiny rounding count as
		/// equal.
		/// </summary>
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.Equals(b);
		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !a.Equals(b);
		public override bool Equals(object obj) => obj is Matrix4x4 m && Equals(m);
		/// <summary>
		/// Hashes only seven of the sixteen fields, while Unity mixes all four columns. Equal
		/// matrices still hash alike in both.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(m00, m11, m22, m33, m03, m13, m23);
	}
}
