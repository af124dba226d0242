// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): a 4x4 matrix, as the Transform and Mesh need it.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Matrix4x4 also has the inverse and transpose properties, MultiplyPoint,
	/// MultiplyVector, GetColumn, GetRow and the Translate, Scale and Rotate builders. This stub
	/// has only identity, zero, the two indexers, TRS, multiplication, MultiplyPoint3x4 and the
	/// static Inverse.
	/// </summary>
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		// Column-major index, as the engine's.
		public float this[int index]
		{
			get
			{
				switch (index)
				{
				case 0: return m00;
				case 1: return m10;
				case 2: return m20;
				case 3: return m30;
				case 4: return m01;
				case 5: return m11;
				case 6: return m21;
				case 7: return m31;
				case 8: return m02;
				case 9: return m12;
				case 10: return m22;
				case 11: return m32;
				case 12: return m03;
				case 13: return m13;
				case 14: return m23;
				case 15: return m33;
				default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
				case 0: m00 = value; break;
				case 1: m10 = value; break;
				case 2: m20 = value; break;
				case 3: m30 = value; break;
				case 4: m01 = value; break;
				case 5: m11 = value; break;
				case 6: m21 = value; break;
				case 7: m31 = value; break;
				case 8: m02 = value; break;
				case 9: m12 = value; break;
				case 10: m22 = value; break;
				case 11: m32 = value; break;
				case 12: m03 = value; break;
				case 13: m13 = value; break;
				case 14: m23 = value; break;
				case 15: m33 = value; break;
				default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 c0 = q * new Vector3(s.x, 0f, 0f);
			Vector3 c1 = q * new Vector3(0f, s.y, 0f);
			Vector3 c2 = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = c0.x; m.m10 = c0.y; m.m20 = c0.z;
			m.m01 = c1.x; m.m11 = c1.y; m.m21 = c1.z;
			m.m02 = c2.x; m.m12 = c2.y; m.m22 = c2.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					float s = 0f;
					for (int k = 0; k < 4; k++)
					{
						s += a[i, k] * b[k, j];
					}
					r[i, j] = s;
				}
			}
			return r;
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			float[] b = new float[32];
			// Gauss-Jordan on [A | I], row-major work copy.
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					b[r * 8 + c] = m[r, c];
					b[r * 8 + 4 + c] = r == c ? 1f : 0f;
				}
			}
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int r = col + 1; r < 4; r++)
				{
					if (Math.Abs(b[r * 8 + col]) > Math.Abs(b[pivot * 8 + col]))
					{
						pivot = r;
					}
				}
				if (Math.Abs(b[pivot * 8 + col]) < 1E-12f)
				{
					return zero;
				}
				if (pivot != col)
				{
					for (int c = 0; c < 8; c++)
					{
						float t = b[col * 8 + c];
						b[col * 8 + c] = b[pivot * 8 + c];
						b[pivot * 8 + c] = t;
					}
				}
				float p = b[col * 8 + col];
				for (int c = 0; c < 8; c++)
				{
					b[col * 8 + c] /= p;
				}
				for (int r = 0; r < 4; r++)
				{
					if (r == col)
					{
						continue;
					}
					float f = b[r * 8 + col];
					if (f == 0f)
					{
						continue;
					}
					for (int c = 0; c < 8; c++)
					{
						b[r * 8 + c] -= f * b[col * 8 + c];
					}
				}
			}
			Matrix4x4 result = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					result[r, c] = b[r * 8 + 4 + c];
				}
			}
			return result;
		}

		public override string ToString()
		{
			return string.Format("{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
