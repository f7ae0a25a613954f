using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// A path an object moves on, in shape units. XML: &lt;path&gt; with ps "x,y,x,y…", and s
/// (spline), r (reverse direction) and pp (start position, 0 to 1 along the path) when set.
/// A path whose last point repeats its first is closed.
/// </summary>
[System.Serializable]
public class PathData
{
	public List<Vector3> points = new List<Vector3>();
	public bool spline;
	public bool reverseDir;
	public float positionOnPath;

	public PathData()
	{
	}

	public PathData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "ps":
					string[] parts = node.InnerText.Split(',');
					for (int i = 0; i + 1 < parts.Length; i += 2)
					{
						points.Add(new Vector3(float.Parse(parts[i], CultureInfo.InvariantCulture), float.Parse(parts[i + 1], CultureInfo.InvariantCulture), 0));
					}
					break;
				case "s":
					spline = node.InnerText == "1";
					break;
				case "r":
					reverseDir = node.InnerText == "1";
					break;
				case "pp":
					positionOnPath = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	public bool closed
	{
		get
		{
			int n = points.Count;
			return n > 2 && points[0].x == points[n - 1].x && points[0].y == points[n - 1].y;
		}
	}

	public PathData Clone()
	{
		PathData pathData = new PathData();
		pathData.points = new List<Vector3>(points);
		pathData.spline = spline;
		pathData.reverseDir = reverseDir;
		pathData.positionOnPath = positionOnPath;
		return pathData;
	}

	public string GetXMLString()
	{
		string xmlStr = "<path><ps>";
		for (int i = 0; i < points.Count; i++)
		{
			if (i > 0)
			{
				xmlStr += ",";
			}
			xmlStr += points[i].x.ToString(CultureInfo.InvariantCulture) + "," + points[i].y.ToString(CultureInfo.InvariantCulture);
		}
		xmlStr += "</ps>";
		if (spline)
		{
			xmlStr += "<s>1</s>";
		}
		if (reverseDir)
		{
			xmlStr += "<r>1</r>";
		}
		if (positionOnPath != 0)
		{
			xmlStr += "<pp>" + positionOnPath.ToString(CultureInfo.InvariantCulture) + "</pp>";
		}
		xmlStr += "</path>";
		return xmlStr;
	}
}
