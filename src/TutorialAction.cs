using System;
using System.Xml;

/// <summary>
/// One step of a tutorial, read from an action node of a tutorialData node: type (the
/// TutorialActionType name), name and asset (shown while the step runs), plus the fields of its
/// kind. Ready, Start and Stop are announced through EventManager.
/// </summary>
public class TutorialAction
{
	public enum TutorialActionType
	{
		Slash,
		Bonus,
		Booster,
		Wait,
		Point,
		Touch,
		Text
	}

	public TutorialActionType type;
	public string name;
	public string assetName;
	public bool isPlaying;

	public TutorialAction(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "name":
					name = node.InnerText;
					break;
				case "asset":
					assetName = node.InnerText;
					break;
			}
		}
	}

	/// <summary>
	/// Builds the kind named by the type child; throws for a missing or unknown type.
	/// </summary>
	public static TutorialAction Create(XmlNode xmlNode)
	{
		XmlNodeList nodes = xmlNode.ChildNodes;
		switch ((TutorialActionType)Enum.Parse(typeof(TutorialActionType), XmlDataHelper.GetStringFromChild(xmlNode, "type")))
		{
			case TutorialActionType.Slash:
				return new TutorialSlashAction(nodes);
			case TutorialActionType.Bonus:
				return new TutorialBonusAction(nodes);
			case TutorialActionType.Booster:
				return new TutorialBoosterAction(nodes);
			case TutorialActionType.Wait:
				return new TutorialWaitAction(nodes);
			case TutorialActionType.Point:
				return new TutorialPointAction(nodes);
			case TutorialActionType.Touch:
				return new TutorialTouchAction(nodes);
			default:
				return new TutorialTextAction(nodes);
		}
	}

	/// <summary>
	/// The action objects are shared by every run of the tutorial, so a step left playing by a reset
	/// is made startable again here.
	/// </summary>
	public virtual void OnReady(TutorialManager manager)
	{
		isPlaying = false;
		EventManager.TutorialActionReady(this);
	}

	public virtual void OnStart()
	{
		isPlaying = true;
		EventManager.TutorialActionStart(this);
	}

	public virtual void OnStop()
	{
		isPlaying = false;
		EventManager.TutorialActionEnd(this);
	}
}
