using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Shows the hand slashing from point1 to point2 ("x,y") and ends on the next slice; a slice
/// matches when each end lies within tolerance of one point on both axes.
/// </summary>
public class TutorialSlashAction : TutorialAction
{
	public Vector2 point1;
	public Vector2 point2;
	public float tolerance;

	public TutorialSlashAction(XmlNodeList xmlNodes) : base(xmlNodes)
	{
		type = TutorialActionType.Slash;
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "point1":
					point1 = Ixtefen.Utils.ParseVector2(node.InnerText);
					break;
				case "point2":
					point2 = Ixtefen.Utils.ParseVector2(node.InnerText);
					break;
				case "tolerance":
					tolerance = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
			}
		}
	}
}
