using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The player: builds the first scene (or the one named by the first argument), runs the engine's
/// frames and plays the device's screen and touch from commands on standard input, one a line:
/// wait SECONDS | tap NAME [#N] | swipe X1 Y1 X2 Y2 (screen pixels) | press LABEL (an OnGUI button) | type TEXT (into the
/// text fields on screen) | gizmos (the level editor's scene view) | show | quit. The game logs to the console and ends
/// the run with Application.Quit. A second argument picks the level editor's level.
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
		Scenes.editorLevel = args.Length > 1 ? args[1] : "1";
		Scenes.Start(args.Length > 0 ? args[0] : Scenes.First);
		Run(1f);
		for (string line; !Application.quitting && (line = Console.ReadLine()) != null && line.Trim() != "quit"; )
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
			else if (words[0] != "") Console.WriteLine("Commands: wait SECONDS | tap NAME [#N] | swipe X1 Y1 X2 Y2 | press LABEL | type TEXT | gizmos | show | quit");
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
		for (int i = Mathf.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0 && !Application.quitting; i--)
		{
			Host.Frame(FrameTime);
		}
	}

	/// <summary>
	/// A finger down and up at the centre of the collider of the active object of that name: the first, or the
	/// N-th that `show` numbers "NAME #N".
	/// </summary>
	public static bool Tap(string name)
	{
		int hash = name.LastIndexOf(" #"), number;
		if (hash < 0 || !int.TryParse(name.Substring(hash + 2), out number))
		{
			hash = name.Length;
			number = 1;
		}
		List<Transform> found = Tappable(name.Substring(0, hash));
		if (number >= 1 && number <= found.Count)
		{
			Vector2 at = Camera.main.WorldToScreenPoint(Box(found[number - 1]).Value.center);
			Touch(at, at, 3);
			return true;
		}
		Console.WriteLine("Nothing to tap named \"" + name + "\"");
		return false;
	}

	static List<Transform> Tappable(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name && Box(t) != null).ToList();
	}

	/// <summary>
	/// One finger, one frame each: down at `from`, held while it moves to `to`, then up.
	/// </summary>
	public static void Touch(Vector2 from, Vector2 to, int frames)
	{
		for (int i = 0; i <= frames + 1 && !Application.quitting; i++)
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
	/// Lists the root objects and, under them, the active objects that display a text or can be tapped; then the
	/// level in play and OnGUI.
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
		ShowLevel();
		ShowGUI(true);
	}

	/// <summary>
	/// What the screen shows of the level in play, in the screen pixels `swipe` takes: the shape left against the
	/// target (the bamboo bar) or the boss's hit points, the outline, its iron edges, a tutorial's slash, the stars
	/// (radius, motion per second), obstacles, electric pods and the bonuses thrown out.
	/// </summary>
	static void ShowLevel()
	{
		GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
		if (game == null || game.boundaryShape == null)
		{
			return;
		}
		float z = game.boundaryShape.frontZ;
		Func<Vector3, Vector2> pixel = world => GameController.cameraPerspective.WorldToScreenPoint(new Vector3(world.x, world.y, z));
		Func<Vector2, string> text = p => " (" + Format(p.x) + "," + Format(p.y) + ")";
		Func<Transform, Vector2, string> at = (t, p) => text(pixel(t.localToWorldMatrix.MultiplyPoint3x4(p)));
		Func<DynamicShape, int, string> corner = (shape, i) => at(shape.transform, shape.shapePoints[i % shape.shapePoints.Length].ToVector2());
		Func<DynamicShape, string> outline = shape => string.Concat(shape.shapePoints.Select((p, i) => corner(shape, i)));
		Boss boss = UnityEngine.Object.FindObjectOfType<Boss>();
		Console.WriteLine("Level " + game.level + ": shape left " + Format(game.shapePercent * 100, "0.##") + "%, target " + Format(game.targetPercent * 100, "0.##") + "%"
			+ (boss != null ? ", boss hit points " + Format(boss.hitPoint, "0.##") : "") + "\n  outline" + outline(game.boundaryShape));
		for (int i = 0; i < game.boundaryShape.shapePoints.Length; i++)
		{
			Console.Write(game.boundaryShape.shapePoints[i].type == ShapePointType.Iron ? "  iron edge" + corner(game.boundaryShape, i) + corner(game.boundaryShape, i + 1) + "\n" : "");
		}
		var slash = game.tutorialManager.hasActiveTutorial ? game.tutorialManager.currentAction as TutorialSlashAction : null;
		Console.Write(slash != null ? "  tutorial slash" + at(game.boundaryShape.transform, slash.point1) + at(game.boundaryShape.transform, slash.point2) + "\n" : "");
		foreach (Star star in game.stars)
		{
			Vector3 centre = star.transform.position;
			Console.WriteLine("  star " + star.type + " at" + text(pixel(centre)) + ", radius " + Format(pixel(centre + new Vector3(star.radius, 0, 0)).x - pixel(centre).x)
				+ ", moving" + text(pixel(centre + star.velocity) - pixel(centre)) + " a second");
		}
		game.obstacles.ForEach(obstacle => Console.WriteLine("  obstacle " + obstacle.type + outline(obstacle.shape)));
		game.electricPods.ForEach(pod => Console.WriteLine("  electric pod " + pod.id + " at" + text(pixel(pod.transform.position))
			+ (pod.childPodId >= 0 ? ", electricity " + (pod.isElectricityOn ? "on" : "off") + " to pod " + pod.childPodId : "")));
		foreach (Bonus bonus in UnityEngine.Object.FindObjectsOfType<Bonus>().Where(b => b.isActive))
		{
			Console.WriteLine("  bonus " + bonus.type + " at" + text(GameController.cameraPerspective.WorldToScreenPoint(bonus.transform.position)));
		}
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

	static string Format(float value, string format = "0")
	{
		return value.ToString(format, CultureInfo.InvariantCulture);
	}

	static void Show(Transform t, int depth)
	{
		var tmp = t.GetComponent<TextMeshPro>();
		var mesh = t.GetComponent<TextMesh>();
		string text = tmp != null && tmp.enabled ? tmp.text : mesh != null ? mesh.text : null;
		bool listed = t.parent == null || Box(t) != null || !string.IsNullOrEmpty(text);
		if (listed)
		{
			int count = Box(t) != null ? Tappable(t.name).Count : 0;
			Console.WriteLine(new string(' ', 2 * depth) + t.name + (count > 1 ? " #" + (Tappable(t.name).IndexOf(t) + 1) : "") + (count > 0 ? " [tap]" : "")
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
