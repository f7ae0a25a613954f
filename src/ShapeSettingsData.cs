using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// A shape preset: the materials of the top, the inside and the menu shape, the top's texture
/// (Resources/Textures/) and the colour of the paths drawn on it ("r,g,b[,a]", 0 to 1).
/// </summary>
public class ShapeSettingsData
{
	public string materialName;
	public string insideMaterialName;
	public string menuMaterialName;
	public string textureName;
	public Color decalColor = Color.white;

	public ShapeSettingsData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "material":
					materialName = node.InnerText;
					break;
				case "insideMaterial":
					insideMaterialName = node.InnerText;
					break;
				case "menuMaterial":
					menuMaterialName = node.InnerText;
					break;
				case "texture":
					textureName = node.InnerText;
					break;
				case "decalColor":
					string[] parts = node.InnerText.Split(',');
					decalColor = new Color(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), parts.Length > 3 ? float.Parse(parts[3], CultureInfo.InvariantCulture) : 1f);
					break;
			}
		}
	}
}
