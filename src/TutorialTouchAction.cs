using System.Xml;
using UnityEngine;

/// <summary>
/// Points the hand at a target the game places with SetProperties; it ends when the game reports
/// the touch (TutorialManager.UserTouched or CurrentActionCompleted). Its settings are a point action's.
/// </summary>
public class TutorialTouchAction : TutorialPointAction
{
	public TutorialTouchAction(XmlNodeList xmlNodes) : base(xmlNodes)
	{
		type = TutorialActionType.Touch;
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
