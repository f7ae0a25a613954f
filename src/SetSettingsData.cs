using System.Xml;

/// <summary>
/// Defaults for the levels of one set (a level's sId): the shape preset (pId) and the mesh
/// settings (mesh) that a level's own values override.
/// </summary>
public class SetSettingsData
{
	public int shapePresetId;
	public MeshCreatorSettings meshSettings = new MeshCreatorSettings();

	public SetSettingsData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "pId":
					shapePresetId = int.Parse(node.InnerText);
					break;
				case "mesh":
					meshSettings = new MeshCreatorSettings(node.ChildNodes);
					break;
			}
		}
	}
}
