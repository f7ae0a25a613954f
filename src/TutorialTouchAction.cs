using System.Xml;
using UnityEngine;

/// <summary>
/// Points the hand at a target the game places with SetProperties; it ends when the game reports
/// the touch (TutorialManager.UserTouched or CurrentActionCompleted).
/// </summary>
public class TutorialTouchAction : TutorialAction
{
	public Vector2 point;
	public float circleSize;
	public float angle;
	public bool isMaskEnabled;
	public string sortingLayerName;

	public TutorialTouchAction(XmlNodeList xmlNodes) : base(xmlNodes)
	{
		type = TutorialActionType.Touch;
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "point":
					point = Ixtefen.Utils.ParseVector2(node.InnerText);
					break;
				case "circleSize":
					circleSize = float.Parse(node.InnerText);
					break;
				case "angle":
					angle = float.Parse(node.InnerText);
					break;
				case "isMaskEnabled":
					isMaskEnabled = XmlDataHelper.ParseBool(node.InnerText);
					break;
				case "sortingLayerName":
					sortingLayerName = node.InnerText;
					break;
			}
		}
	}

	public void SetProperties(Vector3 aPoint)
	{
		point = aPoint;
	}

	public void SetProperties(Vector3 aPoint, float anAngle, float aCircleSize)
	{
		point = aPoint;
		angle = anAngle;
		circleSize = aCircleSize;
	}
}
