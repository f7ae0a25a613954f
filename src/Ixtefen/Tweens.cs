namespace Ixtefen.Tweens
{
	public static class Tweens
	{
		/// <summary>
		/// Sine ease in and out over t in 0..1: slow at both ends.
		/// </summary>
		public static float SineEaseInOut(float t)
		{
			return (float)(-0.5 * (System.Math.Cos(System.Math.PI * t) - 1.0));
		}
	}
}
