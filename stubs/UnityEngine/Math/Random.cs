// Engine stand-in: random numbers (part of the UnityEngine replacement).
using System;

namespace UnityEngine
{
	/// <summary>The engine's random numbers, drawn from one shared System.Random.</summary>
	public static class Random
	{
		private static readonly System.Random _random = new System.Random();

		/// <summary>A float in [0, 1].</summary>
		public static float value => (float)_random.NextDouble();

		/// <summary>A float in [min, max].</summary>
		public static float Range(float min, float max) => min + (max - min) * value;

		/// <summary>An int in [min, max); min when the range is empty; (max, min] when reversed.</summary>
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			return min < max ? _random.Next(min, max) : _random.Next(max + 1, min + 1);
		}

		/// <summary>A random point on the sphere of radius 1.</summary>
		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					var sqr = v.sqrMagnitude;
					if (sqr > 1e-4f && sqr <= 1f)
						return v / (float)Math.Sqrt(sqr);
				}
			}
		}

		/// <summary>A uniformly random rotation.</summary>
		public static Quaternion rotation
		{
			get
			{
				// Shoemake's method: uniform unit quaternion from three uniform numbers.
				double u1 = _random.NextDouble(), u2 = _random.NextDouble() * 2 * Math.PI, u3 = _random.NextDouble() * 2 * Math.PI;
				double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
