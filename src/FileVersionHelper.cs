/*
 * Reads version numbers from XML files or parsed documents and returns -1 when there is none.
 * Level data keeps its version in the first "version" element, and settings keep it in a
 * "settings" child of the first "versions" element.
 */
using System.IO;
using System.Xml;

public class FileVersionHelper
{
    public static int GetLevelDataVersion(string filePath)
    {
        var fileExtension = Path.GetFileName(filePath);
        // The extension check is exact and case-sensitive, so "level.XML" returns -1 without being
        // read.
        if (Path.GetExtension(fileExtension) != ".xml")
            return -1;

        string xmlStr = File.ReadAllText(filePath);
        var xmlDocLevel = new XmlDocument();
        xmlDocLevel.LoadXml(xmlStr);

        return GetLevelDataVersion(xmlDocLevel);
    }

    public static int GetLevelDataVersion(XmlDocument xmlDoc)
    {
        if (xmlDoc != null)
        {
            var versionNodes = xmlDoc.GetElementsByTagName("version");
            if (versionNodes != null && versionNodes.Count > 0)
                return int.Parse(versionNodes[0].InnerText);
        }

        return -1;
    }

    public static int GetSettingsVersion(string filePath)
    {
        var fileExtension = Path.GetFileName(filePath);
        if (Path.GetExtension(fileExtension) != ".xml")
            return -1;

        var xmlStr = File.ReadAllText(filePath);
        var xmlDocLevel = new XmlDocument();
        xmlDocLevel.LoadXml(xmlStr);

        return GetSettingsVersion(xmlDocLevel);
    }

    public static int GetSettingsVersion(XmlDocument xmlDoc)
    {
        if (xmlDoc != null)
        {
            // Indexing an empty XmlNodeList yields null, which the following check turns into -1.
            var versionsNode = xmlDoc.GetElementsByTagName("versions")[0];
            if (versionsNode != null)
            {
                // Only direct children of "versions" are searched, and the first one named
                // "settings" wins.
                foreach (XmlNode versionNode in versionsNode)
                {
                    if (versionNode.Name == "settings")
                        return int.Parse(versionNode.InnerText);
                }
            }
        }

        return -1;
    }
}
