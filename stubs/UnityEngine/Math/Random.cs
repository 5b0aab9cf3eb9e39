// Stand-in for the Unity engine: UnityEngine.Random (seedable static random numbers).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random _rng = new System.Random();
		static readonly object _lock = new object();

		// Float in [0, 1], both ends included.
		public static float value { get { lock (_lock) return (float)(_rng.Next(0, 16777217) / 16777216.0); } }

		// Float range: both ends included.
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		// Int range: max excluded; equal bounds give min; reversed bounds give a value in (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive) return minInclusive;
			lock (_lock)
			{
				if (minInclusive < maxExclusive) return (int)_rng.NextInt64(minInclusive, maxExclusive);
				return (int)_rng.NextInt64((long)maxExclusive + 1, (long)minInclusive + 1);
			}
		}

		public static Quaternion rotation => Quaternion.Euler(value * 360f, value * 360f, value * 360f);
	}
}
