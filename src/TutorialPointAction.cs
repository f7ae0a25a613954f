using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Points the hand (or the arrow) at point and ends on the next touch; isMaskEnabled dims the screen
/// except a circle of circleSize there.
/// </summary>
public class TutorialPointAction : TutorialAction
{
	public Vector2 point;
	public float circleSize;
	public float angle;
	public bool isMaskEnabled;
	public bool useArrowSprite;
	public string sortingLayerName;

	public TutorialPointAction(XmlNodeList xmlNodes) : base(xmlNodes)
	{
		type = TutorialActionType.Point;
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "point":
					point = Ixtefen.Utils.ParseVector2(node.InnerText);
					break;
				case "circleSize":
					circleSize = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "angle":
					angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "isMaskEnabled":
					isMaskEnabled = XmlDataHelper.ParseBool(node.InnerText);
					break;
				case "useArrowSprite":
					useArrowSprite = XmlDataHelper.ParseBool(node.InnerText);
					break;
				case "sortingLayerName":
					sortingLayerName = node.InnerText;
					break;
			}
		}
	}
}
