// Stand-in for the Unity engine's immediate-mode GUI, gizmos and UI widgets as plain data holders: nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		// Host hook: set to a button's text to have that button (GUI or GUILayout) report one click.
		// (Labels are compared without their outer spaces.)
		public static string pressedLabel;

		// Host hook: what OnGUI drew in the frame, in order: labels as their text, buttons as "[text]".
		public static readonly List<string> drawn = new List<string>();

		public static bool Button(Rect position, string text) => Pressed(text);
		public static void Label(Rect position, string text, GUIStyle style) => drawn.Add(text);

		internal static bool Pressed(string text)
		{
			drawn.Add("[" + text + "]");
			if (pressedLabel == null || pressedLabel.Trim() != text.Trim()) return false;
			pressedLabel = null;
			return true;
		}
	}

	public sealed class GUILayoutOption { }

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();
		public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
		public static void Label(string text, params GUILayoutOption[] options) => GUI.drawn.Add(text);
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUIElement : Behaviour { }

	public class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public static class Gizmos
	{
		public struct Drawn
		{
			public string shape;
			public Vector3 a, b;
			public Color color;
			public Matrix4x4 matrix;
		}

		// Host hook: every Draw call is kept here (Line: a = from, b = to; Cube: a = center, b = size) so a host can read what was drawn.
		public static readonly List<Drawn> drawn = new List<Drawn>();

		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) => drawn.Add(new Drawn { shape = "Line", a = from, b = to, color = color, matrix = matrix });
		public static void DrawCube(Vector3 center, Vector3 size) => drawn.Add(new Drawn { shape = "Cube", a = center, b = size, color = color, matrix = matrix });
	}

	public struct UIVertex { }
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour { }

	public class Text : Graphic
	{
		public string text { get; set; }
	}

	public class InputField : MonoBehaviour
	{
		public Graphic placeholder { get; set; }
		public string text { get; set; } = "";
	}
}
