using System;
using System.Xml;

/// <summary>
/// Waits for a thrown bonus of bonusType (None: any), freezes the game and points at it until it is
/// used; isMaskEnabled dims the screen around it.
/// </summary>
public class TutorialBonusAction : TutorialAction
{
	public BonusType bonusType;
	public bool isMaskEnabled;

	public TutorialBonusAction(XmlNodeList xmlNodes) : base(xmlNodes)
	{
		type = TutorialActionType.Bonus;
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "bonusType":
					bonusType = (BonusType)Enum.Parse(typeof(BonusType), node.InnerText);
					break;
				case "isMaskEnabled":
					isMaskEnabled = XmlDataHelper.ParseBool(node.InnerText);
					break;
			}
		}
	}
}
