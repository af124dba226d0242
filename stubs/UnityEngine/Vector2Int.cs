// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): an integer 2D vector (map coordinates).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2Int : IEquatable<Vector2Int>
	{
		public int x;
		public int y;

		public Vector2Int(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2Int zero { get { return new Vector2Int(0, 0); } }

		// The code reads this as the "no coordinate" marker.
		public static Vector2Int minValue { get { return new Vector2Int(int.MinValue, int.MinValue); } }

		public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
		public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x - b.x, a.y - b.y); }
		public static Vector2Int operator *(Vector2Int a, int d) { return new Vector2Int(a.x * d, a.y * d); }
		public static bool operator ==(Vector2Int a, Vector2Int b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2Int a, Vector2Int b) { return !(a == b); }
		public static implicit operator Vector2(Vector2Int v) { return new Vector2(v.x, v.y); }

		// Grid coordinates held in floats: each rounded to the nearest whole number.
		public static explicit operator Vector2Int(Vector2 v) { return new Vector2Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)); }

		public bool Equals(Vector2Int other) { return x == other.x && y == other.y; }
		public override bool Equals(object other) { return other is Vector2Int && Equals((Vector2Int)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return string.Format("({0}, {1})", x, y); }
	}
}
