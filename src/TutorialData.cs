using System.Collections.Generic;
using System.Xml;

/// <summary>
/// When a tutorial plays, read from a tutorialData node of the level data: name, levelNumber (0 for
/// any), levelSet, casual and ninja (1 for the modes it plays in), alwaysShow (1 to repeat it after
/// completion), asset (the asset shown with it) and its steps, one action node each.
/// </summary>
public class TutorialData
{
	public string name;
	public int level;
	public string levelSetName;
	public bool forCasualMode;
	public bool forNinjaMode;
	public bool alwaysShow;
	public string assetName;
	public TutorialAction[] actions;

	public TutorialData(XmlNode xmlNode)
	{
		List<TutorialAction> actionList = new List<TutorialAction>();
		foreach (XmlNode node in xmlNode.ChildNodes)
		{
			switch (node.Name)
			{
				case "name":
					name = node.InnerText;
					break;
				case "levelNumber":
					level = int.Parse(node.InnerText);
					break;
				case "levelSet":
					levelSetName = node.InnerText;
					break;
				case "casual":
					forCasualMode = node.InnerText == "1";
					break;
				case "ninja":
					forNinjaMode = node.InnerText == "1";
					break;
				case "alwaysShow":
					alwaysShow = node.InnerText == "1";
					break;
				case "asset":
					assetName = node.InnerText;
					break;
				case "action":
					actionList.Add(TutorialAction.Create(node));
					break;
			}
		}
		actions = actionList.ToArray();
	}
}
