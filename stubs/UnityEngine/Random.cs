// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the seedable random source.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		private static System.Random s_Rng = new System.Random();
		private static int s_Seed;

		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_Rng = new System.Random(value);
			}
		}

		// Between min (inclusive) and max (exclusive); min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return (int)(min + (long)(s_Rng.NextDouble() * ((long)max - min)));
		}

		// Between min and max, both inclusive.
		public static float Range(float min, float max)
		{
			float r = min + (float)s_Rng.NextDouble() * (max - min);
			if (s_Rng.Next(0x1000000) == 0)
			{
				r = max;
			}
			return r;
		}

		// Between 0 and 1, both inclusive.
		public static float value
		{
			get { return Range(0f, 1f); }
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = s_Rng.NextDouble() * Math.PI * 2.0;
				double r = Math.Sqrt(s_Rng.NextDouble());
				return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3((float)(s_Rng.NextDouble() * 2.0 - 1.0), (float)(s_Rng.NextDouble() * 2.0 - 1.0), (float)(s_Rng.NextDouble() * 2.0 - 1.0));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
