using System.Xml;
using UnityEngine;

/// <summary>
/// Puts the localized text textId at point, replacing the previous text (none: only removes it),
/// and ends at once; the text stays through the following steps.
/// </summary>
public class TutorialTextAction : TutorialAction
{
	public Vector2 point;
	public string textId;

	public TutorialTextAction(XmlNodeList xmlNodes) : base(xmlNodes)
	{
		type = TutorialActionType.Text;
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "point":
					point = Ixtefen.Utils.ParseVector2(node.InnerText);
					break;
				case "textId":
					textId = node.InnerText;
					break;
			}
		}
	}
}
