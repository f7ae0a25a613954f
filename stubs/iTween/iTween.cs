// Stand-in for the iTween tweening asset: Catmull-Rom paths (points, length, gizmo drawing) and the camera fade, run on the HOTween stand-in.
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public static class iTween
{
	static GameObject cameraFade;
	/// <summary>The texture the fade shows; kept here since the engine stand-in's GUITexture holds none (nothing is drawn).</summary>
	static Texture2D cameraFadeTexture;

	/// <summary>Argument pairs (name, value, name, value, …) as a Hashtable.</summary>
	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	/// <summary>The point at percent (0..1) of the smooth curve through all points of path.</summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent) => Interp(Controls(path), percent);

	/// <summary>Length of the curve through path, summed over short straight steps.</summary>
	public static float PathLength(Vector3[] path)
	{
		var c = Controls(path);
		int steps = path.Length * 20;
		float length = 0f;
		Vector3 prev = Interp(c, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 p = Interp(c, (float)i / steps);
			length += Vector3.Distance(prev, p);
			prev = p;
		}
		return length;
	}

	public static void DrawPath(Vector3[] path, Color color)
	{
		var c = Controls(path);
		int steps = path.Length * 20;
		Gizmos.color = color;
		Vector3 prev = Interp(c, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 p = Interp(c, (float)i / steps);
			Gizmos.DrawLine(prev, p);
			prev = p;
		}
	}

	public static void DrawLine(Vector3[] line, Color color)
	{
		Gizmos.color = color;
		for (int i = 1; i < line.Length; i++) Gizmos.DrawLine(line[i - 1], line[i]);
	}

	// The path with one control point added at each end: the mirror of the second point, or for a closed path its neighbour across the seam.
	static Vector3[] Controls(Vector3[] path)
	{
		int n = path.Length;
		var c = new Vector3[n + 2];
		Array.Copy(path, 0, c, 1, n);
		bool closed = n > 2 && path[0].Equals(path[n - 1]);
		c[0] = closed ? path[n - 2] : path[0] + (path[0] - path[1]);
		c[n + 1] = closed ? path[1] : path[n - 1] + (path[n - 1] - path[n - 2]);
		return c;
	}

	// Uniform Catmull-Rom spline through c[1] … c[len-2].
	static Vector3 Interp(Vector3[] c, float t)
	{
		int sections = c.Length - 3;
		int i = Math.Min((int)Math.Floor(t * sections), sections - 1);
		if (i < 0) i = 0;
		float u = t * sections - i;
		Vector3 a = c[i], b = c[i + 1], d = c[i + 2], e = c[i + 3];
		return ((b * 3f - a - d * 3f + e) * (u * u * u) + (a * 2f - b * 5f + d * 4f - e) * (u * u) + (d - a) * u + b * 2f) * 0.5f;
	}

	/// <summary>A texture for the camera fade; nothing is drawn here, so it carries no pixels of the color.</summary>
	public static Texture2D CameraTexture(Color color) => new Texture2D(1, 1);

	/// <summary>Makes (once) the full-screen fade object, a GUITexture that starts transparent; returns it.</summary>
	public static GameObject CameraFadeAdd(Texture2D texture)
	{
		if (cameraFade == null)
		{
			cameraFade = new GameObject("iTween Camera Fade");
			cameraFade.AddComponent<GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, 0f);
		}
		cameraFadeTexture = texture;
		return cameraFade;
	}

	public static void CameraFadeSwap(Texture2D texture) => cameraFadeTexture = texture;

	/// <summary>Fades the fade object's alpha to "amount" over "time" (unscaled with "ignoretimescale").</summary>
	public static void CameraFadeTo(Hashtable args) => Fade(args, false);

	/// <summary>Sets the alpha to "amount" at once and fades it back to what it was.</summary>
	public static void CameraFadeFrom(Hashtable args) => Fade(args, true);

	// A new fade stops the one running, as iTween lets no two tweens of one kind fight over an object.
	static void Fade(Hashtable args, bool from)
	{
		var gt = cameraFade.GetComponent<GUITexture>();
		Color c = gt.color;
		c.a = Convert.ToSingle(args["amount"]);
		var parms = new TweenParms().Prop("color", c).Ease(EaseType.EaseOutExpo)
			.UpdateType(true.Equals(args["ignoretimescale"]) ? UpdateType.TimeScaleIndependentUpdate : UpdateType.Update);
		HOTween.Kill(gt);
		float time = Convert.ToSingle(args["time"]);
		if (from) HOTween.From(gt, time, parms);
		else HOTween.To(gt, time, parms);
	}
}
