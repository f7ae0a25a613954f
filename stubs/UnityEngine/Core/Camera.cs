// Stand-in for the Unity engine's runtime: cameras (which one is main, screen/world conversions for orthographic and perspective views, what each sees).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f;
		public Color backgroundColor;
		public RenderTexture targetTexture;

		// The first enabled camera tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get {
				Camera first = null;
				foreach (Camera cam in Enabled()) {
					if (cam.gameObject.tag == "MainCamera") return cam;
					if (first == null) first = cam;
				}
				return first;
			}
		}

		// The enabled cameras on active objects.
		internal static IEnumerable<Camera> Enabled()
		{
			foreach (GameObject go in Host.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Camera cam && cam.enabled) yield return cam;
		}

		// Whether some of the world box lies in front of the camera within its screen.
		internal bool Sees(Bounds box)
		{
			Bounds seen = WorldBounds.Of(WorldToScreenPoint, box.center, box.size);
			return seen.center.z + seen.size.z / 2 > 0 && Mathf.Abs(seen.center.x - pixelWidth / 2f) <= (seen.size.x + pixelWidth) / 2
				&& Mathf.Abs(seen.center.y - pixelHeight / 2f) <= (seen.size.y + pixelHeight) / 2;
		}

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		float aspect => (float)pixelWidth / pixelHeight;

		// Half the view's height at the given distance in front of the camera.
		float HalfHeight(float distance) => orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		// Screen pixels (z: distance from the camera) to world space.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			var local = new Vector3((position.x / pixelWidth * 2f - 1f) * h * aspect, (position.y / pixelHeight * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Transform.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(local.z);
			return new Vector3((local.x / (h * aspect) + 1f) * 0.5f * pixelWidth, (local.y / h + 1f) * 0.5f * pixelHeight, local.z);
		}

		public void Render() { }
	}
}
