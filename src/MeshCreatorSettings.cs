using System.Globalization;
using System.Xml;

/// <summary>
/// Extrusion of a shape mesh: base, bevel and upper heights, the upper inset and the corner bevel.
/// A value below 0 is unset: a level's raw settings hold only what the level overrides, and Merge
/// fills the rest from its set's settings. XML: &lt;mesh&gt; with bh, bvh, uh, ui and cb children.
/// </summary>
[System.Serializable]
public class MeshCreatorSettings
{
	public float baseHeight = -1;
	public float bevelHeight = -1;
	public float upperHeight = -1;
	public float upperInset = -1;
	public float cornerBevel = -1;

	public MeshCreatorSettings()
	{
	}

	public MeshCreatorSettings(MeshCreatorSettings settings)
	{
		baseHeight = settings.baseHeight;
		bevelHeight = settings.bevelHeight;
		upperHeight = settings.upperHeight;
		upperInset = settings.upperInset;
		cornerBevel = settings.cornerBevel;
	}

	public MeshCreatorSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "bh":
					baseHeight = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "bvh":
					bevelHeight = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "uh":
					upperHeight = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "ui":
					upperInset = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "cb":
					cornerBevel = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	/// <summary>
	/// A new settings object: the values set in settings, the rest from defaults.
	/// </summary>
	public static MeshCreatorSettings Merge(MeshCreatorSettings settings, MeshCreatorSettings defaults)
	{
		MeshCreatorSettings merged = new MeshCreatorSettings(defaults);
		if (settings.baseHeight >= 0) merged.baseHeight = settings.baseHeight;
		if (settings.bevelHeight >= 0) merged.bevelHeight = settings.bevelHeight;
		if (settings.upperHeight >= 0) merged.upperHeight = settings.upperHeight;
		if (settings.upperInset >= 0) merged.upperInset = settings.upperInset;
		if (settings.cornerBevel >= 0) merged.cornerBevel = settings.cornerBevel;
		return merged;
	}

	public MeshCreatorSettings Clone()
	{
		return new MeshCreatorSettings(this);
	}

	/// <summary>
	/// Only set values are written; with none set the result is empty.
	/// </summary>
	public string GetXMLString()
	{
		string xmlStr = "";
		if (baseHeight >= 0) xmlStr += "<bh>" + baseHeight.ToString(CultureInfo.InvariantCulture) + "</bh>";
		if (bevelHeight >= 0) xmlStr += "<bvh>" + bevelHeight.ToString(CultureInfo.InvariantCulture) + "</bvh>";
		if (upperHeight >= 0) xmlStr += "<uh>" + upperHeight.ToString(CultureInfo.InvariantCulture) + "</uh>";
		if (upperInset >= 0) xmlStr += "<ui>" + upperInset.ToString(CultureInfo.InvariantCulture) + "</ui>";
		if (cornerBevel >= 0) xmlStr += "<cb>" + cornerBevel.ToString(CultureInfo.InvariantCulture) + "</cb>";
		return xmlStr == "" ? xmlStr : "<mesh>" + xmlStr + "</mesh>";
	}
}
