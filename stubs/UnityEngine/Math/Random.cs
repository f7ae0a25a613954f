// Stand-in for the Unity engine's maths types: the shared random number generator.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		// Uniform in [0, 1], both ends included.
		public static float value => (float)(rng.Next(0x1000001) / 16777216.0);

		// Both ends included.
		public static float Range(float min, float max) => min + (max - min) * value;

		// max excluded; returns min when both are equal.
		public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min - rng.Next(min - max);
	}
}
