// Stand-in for the Unity engine's maths types: layer masks (the engine's built-in layer names).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		public static int NameToLayer(string layerName) => Array.IndexOf(builtIn, layerName);
	}
}
