// Engine stand-in: 4x4 matrix (part of the UnityEngine replacement).
using System;

namespace UnityEngine
{
	/// <summary>4x4 matrix, mRC = row R, column C; points are column vectors (M * p).</summary>
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		/// <summary>
		/// Private here, while Unity exposes Matrix4x4.zero publicly; Inverse returns it for a
		/// singular matrix.
		/// </summary>
		private static Matrix4x4 zero => new Matrix4x4();

		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

		/// <summary>Element at row, column.</summary>
		public float this[int row, int column]
		{
			get
			{
				switch (row * 4 + column)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (row * 4 + column)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		/// <summary>Rotation matrix of a quaternion.</summary>
		public static Matrix4x4 Rotate(Quaternion q)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
			float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			return new Matrix4x4
			{
				m00 = 1f - (yy + zz), m01 = xy - wz, m02 = xz + wy,
				m10 = xy + wz, m11 = 1f - (xx + zz), m12 = yz - wx,
				m20 = xz - wy, m21 = yz + wx, m22 = 1f - (xx + yy),
				m33 = 1f
			};
		}

		/// <summary>Translation * rotation * scale.</summary>
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			var m = Rotate(q);
			m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
			m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
			m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			return m;
		}

		/// <summary>General inverse; a singular matrix gives the zero matrix.</summary>
		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			// Gauss-Jordan elimination with partial pivoting, in double precision.
			var a = new double[4, 8];
			for (var r = 0; r < 4; r++)
			{
				for (var c = 0; c < 4; c++)
					a[r, c] = m[r, c];
				a[r, r + 4] = 1.0;
			}
			for (var col = 0; col < 4; col++)
			{
				var pivot = col;
				for (var r = col + 1; r < 4; r++)
				{
					if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
						pivot = r;
				}
				if (Math.Abs(a[pivot, col]) < 1e-12)
					return zero;
				if (pivot != col)
				{
					for (var c = 0; c < 8; c++)
						(a[col, c], a[pivot, c]) = (a[pivot, c], a[col, c]);
				}
				var inv = 1.0 / a[col, col];
				for (var c = 0; c < 8; c++)
					a[col, c] *= inv;
				for (var r = 0; r < 4; r++)
				{
					if (r == col || a[r, col] == 0.0)
						continue;
					var f = a[r, col];
					for (var c = 0; c < 8; c++)
						a[r, c] -= f * a[col, c];
				}
			}
			var result = new Matrix4x4();
			for (var r = 0; r < 4; r++)
			{
				for (var c = 0; c < 4; c++)
					result[r, c] = (float)a[r, c + 4];
			}
			return result;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var result = new Matrix4x4();
			for (var r = 0; r < 4; r++)
			{
				for (var c = 0; c < 4; c++)
					result[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
			}
			return result;
		}

		/// <summary>Transforms a point, with the projective divide.</summary>
		public Vector3 MultiplyPoint(Vector3 p)
		{
			var v = MultiplyPoint3x4(p);
			var w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			// A w of exactly zero leaves the point undivided here, while Unity's MultiplyPoint
			// divides anyway and gives infinities or NaN.
			return w != 0f ? v / w : v;
		}

		/// <summary>Transforms a point by an affine matrix (no projective divide).</summary>
		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
			m00 * p.x + m01 * p.y + m02 * p.z + m03,
			m10 * p.x + m11 * p.y + m12 * p.z + m13,
			m20 * p.x + m21 * p.y + m22 * p.z + m23);

		/// <summary>Transforms a direction (no translation).</summary>
		public Vector3 MultiplyVector(Vector3 v) => new Vector3(
			m00 * v.x + m01 * v.y + m02 * v.z,
			m10 * v.x + m11 * v.y + m12 * v.z,
			m20 * v.x + m21 * v.y + m22 * v.z);
	}
}
