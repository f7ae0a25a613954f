using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using miraTo;
using UnityEngine;

/// <summary>
/// The tool scenes no code loads, built when named as the first scene: the level editor's scene (its Editor
/// scripts, not here, load the raw level data into LevelEditor and make mesh previews; the scene view draws its
/// gizmos) and the SDK test scenes, whose OnGUI buttons are pressed by label.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The level the level editor selects (from 1), as the start's second argument names it.
	/// </summary>
	public static string editorLevel = "1";

	static void LevelEditorScene()
	{
		LevelEditor editor = Root<LevelEditor>("Level Editor");
		editor.levelFilePath = Config.rawDataPath + Config.levelDataFilename + ".xml";
		editor.version = FileVersionHelper.GetLevelDataVersion(editor.levelFilePath);
		var doc = new XmlDocument();
		doc.Load(editor.levelFilePath);
		foreach (XmlNode level in doc.GetElementsByTagName("level"))
		{
			editor.levels.Add(new LevelData(level.ChildNodes));
		}
		int number;
		editor.selectedLevel = int.TryParse(editorLevel, out number) && number >= 1 && number <= editor.levels.Count ? number - 1 : -1;
		if (editor.selectedLevel < 0)
		{
			Console.WriteLine("No level " + editorLevel + ": no level selected");
			return;
		}

		LevelData data = editor.levels[editor.selectedLevel];
		Preview<LevelEditorShape>("Shape", Vector2.zero, 0f).DrawShape(data.shape.points);
		foreach (LevelObstacleData obstacle in data.obstacles ?? new List<LevelObstacleData>())
		{
			LevelEditorObstacleShape preview = Preview<LevelEditorObstacleShape>(obstacle.name, obstacle.position, obstacle.angle);
			preview.Init(obstacle.type, 1);
			preview.DrawShape(obstacle.points.ToArray());
		}
	}

	/// <summary>
	/// A mesh preview the editor puts in the open scene (active at once: its Awake finds the mesh components).
	/// </summary>
	static T Preview<T>(string name, Vector2 position, float angle) where T : LevelEditorShape
	{
		var go = new GameObject(name);
		go.transform.position = position;
		go.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The editor's scene view with the level editor selected: lists the mesh previews, then draws its gizmos
	/// and lists the lines drawn, named after what the selected level holds, in the order LevelEditor draws them.
	/// </summary>
	public static void EditorView()
	{
		LevelEditor editor = UnityEngine.Object.FindObjectOfType<LevelEditor>();
		if (editor == null)
		{
			Console.WriteLine("No level editor in this scene");
			return;
		}
		if (editor.selectedLevel < 0)
		{
			Console.WriteLine("No level selected");
			return;
		}
		LevelData level = editor.levels[editor.selectedLevel];
		Console.WriteLine("Level " + (editor.selectedLevel + 1) + " of " + editor.levels.Count + " (" + editor.levelFilePath + ", version " + editor.version + ")");
		foreach (LevelEditorShape preview in UnityEngine.Object.FindObjectsOfType<LevelEditorShape>())
		{
			Mesh mesh = preview.GetComponent<MeshFilter>().sharedMesh;
			Material material = preview.GetComponent<MeshRenderer>().sharedMaterial;
			Console.WriteLine("  mesh " + preview.name + ": " + mesh.vertices.Length + " vertices, " + mesh.triangles.Length / 3 + " triangles"
				+ (material != null ? ", material " + material.name : ""));
		}

		Gizmos.drawn.Clear();
		Host.Call(editor, "OnDrawGizmos");
		Host.Call(editor, "OnDrawGizmosSelected");
		int at = Lines("shape", 0, level.shape.points.Count);
		foreach (LevelStarData star in level.stars[editor.levelModeIndex] ?? new List<LevelStarData>())
		{
			at = star.type == StarType.Saw && star.pathData.points.Count > 1 ? Lines(star.name + " path", at) : at;
		}
		foreach (LevelObstacleData obstacle in level.obstacles ?? new List<LevelObstacleData>())
		{
			at = obstacle.pathData != null && obstacle.pathData.points.Count > 1 ? Lines(obstacle.name + " path", at) : at;
		}
		foreach (LevelElectricPodData pod in level.electricPods ?? new List<LevelElectricPodData>())
		{
			at = pod.pathData != null && pod.pathData.points.Count > 1 ? Lines(pod.name + " path", at) : at;
			at = pod.connectId >= 0 && LevelElectricPodData.Find(level.electricPods, pod.connectId) != null ? Lines(pod.name + " link", at, 1) : at;
		}
		Lines("other", at, Gizmos.drawn.Count - at);
	}

	/// <summary>
	/// Lists `count` lines of Gizmos.drawn from `at` (no count: the run of joined lines of one colour) as
	/// polylines, a row per colour; returns where the next ones start.
	/// </summary>
	static int Lines(string what, int at, int count = -1)
	{
		var row = new StringBuilder();
		int i = at;
		for (; i < Gizmos.drawn.Count && (count >= 0 ? i < at + count : i == at || Joined(i)); i++)
		{
			Gizmos.Drawn line = Gizmos.drawn[i];
			if (i == at || !Joined(i))
			{
				Print(row);
				row.Clear().Append("  " + what + " (" + ColorName(line.color) + "):" + Point(line.a));
			}
			row.Append(Point(line.b));
		}
		Print(row);
		return i;
	}

	static void Print(StringBuilder row)
	{
		if (row.Length > 0)
		{
			Console.WriteLine(row);
		}
	}

	static bool Joined(int i)
	{
		return Gizmos.drawn[i].color == Gizmos.drawn[i - 1].color && Gizmos.drawn[i].a.Equals(Gizmos.drawn[i - 1].b);
	}

	/// <summary>
	/// LevelEditor's colours: edges cutable, iron, iron with fire; paths selected and not; electricity.
	/// </summary>
	static string ColorName(Color c)
	{
		return c == Color.green ? "green" : c == Color.red ? "red" : c == Color.magenta ? "magenta" : c == Color.cyan ? "cyan"
			: c == new Color(1, 1, 1, 0.5f) ? "white 50%" : "light blue";
	}

	static string Point(Vector3 p)
	{
		return " (" + p.x.ToString("0.##", CultureInfo.InvariantCulture) + "," + p.y.ToString("0.##", CultureInfo.InvariantCulture) + ")";
	}
}
