using System;
using System.Globalization;
using TMPro;
using UnityEngine;

/// <summary>
/// The player: builds the first scene (or the one named by the first argument), runs the engine's
/// frames and plays the device's screen and touch from commands on standard input, one a line:
/// wait SECONDS | tap NAME | swipe X1 Y1 X2 Y2 (screen pixels) | press LABEL (an OnGUI button) | type TEXT (into the
/// text fields on screen) | gizmos (the level editor's scene view) | show | quit. The game logs to the console. A second
/// argument picks the level editor's level.
/// With --encrypt-data it only remakes the encrypted game data (see DataTool).
/// </summary>
public static class Program
{
	const float FrameTime = 1f / 30f;

	public static void Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "--encrypt-data")
		{
			DataTool.EncryptGameData(Environment.CurrentDirectory);
			return;
		}
		Scenes.editorLevel = args.Length > 1 ? int.Parse(args[1]) : 1;
		Scenes.Start(args.Length > 0 ? args[0] : Scenes.First);
		Run(1f);
		for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit"; )
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			float[] n = Array.ConvertAll(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), Number);
			if (Console.IsInputRedirected)
			{
				Console.WriteLine("> " + line.Trim());
			}
			if (words[0] == "wait" && n.Length == 1) Run(n[0]);
			else if (words[0] == "tap" && rest != "") Tap(rest);
			else if (words[0] == "swipe" && n.Length == 4) Touch(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]), 10);
			else if (words[0] == "press" && rest != "") Press(rest);
			else if (words[0] == "type") Array.ForEach(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>(), field => field.text = rest);
			else if (words[0] == "gizmos") Scenes.EditorView();
			else if (words[0] == "show") Show();
			else if (words[0] != "") Console.WriteLine("Commands: wait SECONDS | tap NAME | swipe X1 Y1 X2 Y2 | press LABEL | type TEXT | gizmos | show | quit");
		}
		// As the engine does when the application quits.
		PlayerPrefs.Save();
	}

	static float Number(string word)
	{
		float value;
		return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : float.NaN;
	}

	public static void Run(float seconds)
	{
		for (int i = Mathf.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0; i--)
		{
			Host.Frame(FrameTime);
		}
	}

	/// <summary>
	/// A finger down and up at the centre of the collider of the first active object of that name.
	/// </summary>
	public static bool Tap(string name)
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			Bounds? box = t.name == name ? Box(t) : null;
			if (box != null)
			{
				Vector2 at = Camera.main.WorldToScreenPoint(box.Value.center);
				Touch(at, at, 3);
				return true;
			}
		}
		Console.WriteLine("Nothing to tap named \"" + name + "\"");
		return false;
	}

	/// <summary>
	/// One finger, one frame each: down at `from`, held while it moves to `to`, then up.
	/// </summary>
	public static void Touch(Vector2 from, Vector2 to, int frames)
	{
		for (int i = 0; i <= frames + 1; i++)
		{
			Vector2 at = from + (to - from) * Mathf.Min(1f, (float)i / frames);
			EasyTouch.TouchPhase phase = i == 0 ? EasyTouch.TouchPhase.Began : i > frames ? EasyTouch.TouchPhase.Ended
				: from == to ? EasyTouch.TouchPhase.Stationary : EasyTouch.TouchPhase.Moved;
			try
			{
				EasyTouch.FeedTouch(0, phase, at);
			}
			catch (Exception e)
			{
				// What the handlers throw is logged and the frame goes on, as in the engine.
				Debug.LogException(e);
			}
			Host.Frame(FrameTime);
		}
	}

	static Bounds? Box(Transform t)
	{
		var box2D = t.GetComponent<BoxCollider2D>();
		var box = t.GetComponent<BoxCollider>();
		return box2D != null && box2D.enabled ? box2D.bounds : box != null && box.enabled ? box.bounds : (Bounds?)null;
	}

	/// <summary>
	/// A click on the OnGUI button of that label in the next frame; lists the labels OnGUI shows then.
	/// </summary>
	static void Press(string label)
	{
		GUI.pressedLabel = label;
		Host.Frame(FrameTime);
		if (GUI.pressedLabel != null)
		{
			GUI.pressedLabel = null;
			Console.WriteLine("No button \"" + label + "\"");
			return;
		}
		ShowGUI(false);
	}

	/// <summary>
	/// Lists the root objects and, under them, the active objects that display a text or can be tapped; then OnGUI.
	/// </summary>
	static void Show()
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (t.parent == null)
			{
				Show(t, 0);
			}
		}
		ShowGUI(true);
	}

	/// <summary>
	/// What OnGUI drew in the last frame: labels, and buttons (`[press]`) when asked.
	/// </summary>
	static void ShowGUI(bool buttons)
	{
		string header = "OnGUI\n";
		foreach (string item in GUI.drawn)
		{
			bool button = item.StartsWith("[") && item.EndsWith("]");
			if (buttons || !button)
			{
				Console.WriteLine(header + (button ? "  \"" + item.Substring(1, item.Length - 2) + "\" [press]" : "  \"" + item + "\""));
				header = "";
			}
		}
	}

	static void Show(Transform t, int depth)
	{
		var tmp = t.GetComponent<TextMeshPro>();
		var mesh = t.GetComponent<TextMesh>();
		string text = tmp != null && tmp.enabled ? tmp.text : mesh != null ? mesh.text : null;
		bool listed = t.parent == null || Box(t) != null || !string.IsNullOrEmpty(text);
		if (listed)
		{
			Console.WriteLine(new string(' ', 2 * depth) + t.name + (Box(t) != null ? " [tap]" : "")
				+ (string.IsNullOrEmpty(text) ? "" : " \"" + text.Replace("\n", "\\n") + "\""));
		}
		foreach (Transform child in t)
		{
			if (child.gameObject.activeInHierarchy)
			{
				Show(child, listed ? depth + 1 : depth);
			}
		}
	}
}
