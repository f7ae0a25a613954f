// Stand-in for the PigeonCoopToolkit trail asset: a smooth trail that keeps its emit switch and trail data.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public class PCTrailRendererData
	{
		public Gradient ColorOverLife = new Gradient();
	}

	public class SmoothTrail : MonoBehaviour
	{
		public PCTrailRendererData TrailData = new PCTrailRendererData();
		public bool Emit;
	}
}
