using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Points at the button of boosterType; the game board places it with SetProperties when the step
/// is ready, and the step ends when the booster is used.
/// </summary>
public class TutorialBoosterAction : TutorialAction
{
	public BoosterType boosterType;
	public Vector2 point;
	public float circleSize;
	public bool isMaskEnabled;

	public TutorialBoosterAction(XmlNodeList xmlNodes) : base(xmlNodes)
	{
		type = TutorialActionType.Booster;
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "boosterType":
					boosterType = (BoosterType)Enum.Parse(typeof(BoosterType), node.InnerText);
					break;
				case "point":
					point = Ixtefen.Utils.ParseVector2(node.InnerText);
					break;
				case "circleSize":
					circleSize = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "isMaskEnabled":
					isMaskEnabled = XmlDataHelper.ParseBool(node.InnerText);
					break;
			}
		}
	}

	public void SetProperties(Vector3 aPoint, float aCircleSize)
	{
		point = aPoint;
		circleSize = aCircleSize;
	}
}
