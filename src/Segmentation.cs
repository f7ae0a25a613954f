using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Fits the game settings to the player's segments. An element with a segment="key:value"
/// attribute is a variant: when the player's segment key has that value it replaces its plain
/// siblings of the same name, otherwise it is removed.
/// </summary>
public static class Segmentation
{
	public static void SegmentDocument(XmlDocument doc, Dictionary<string, string> segments)
	{
		List<XmlElement> variants = new List<XmlElement>();
		foreach (XmlNode node in doc.SelectNodes("//*[@segment]"))
		{
			variants.Add((XmlElement)node);
		}

		foreach (XmlElement variant in variants)
		{
			XmlNode parent = variant.ParentNode;
			string[] keyValue = variant.GetAttribute("segment").Split(':');
			string value;
			if (keyValue.Length == 2 && segments.TryGetValue(keyValue[0], out value) && value == keyValue[1])
			{
				List<XmlNode> plain = new List<XmlNode>();
				foreach (XmlNode sibling in parent.ChildNodes)
				{
					XmlElement element = sibling as XmlElement;
					if (element != null && element.Name == variant.Name && !element.HasAttribute("segment"))
					{
						plain.Add(element);
					}
				}
				foreach (XmlNode node in plain)
				{
					parent.RemoveChild(node);
				}
				variant.RemoveAttribute("segment");
			}
			else
			{
				parent.RemoveChild(variant);
			}
		}
	}
}
