using System.Xml;

/// <summary>
/// A decal or border picture that levels refer to by index; texture names the file in
/// Resources/Decals/ or Resources/Borders/.
/// </summary>
public class DecalData
{
	public string textureFilename;

	public DecalData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			if (node.Name == "texture")
			{
				textureFilename = node.InnerText;
			}
		}
	}
}
