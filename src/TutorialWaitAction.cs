/*
 * Reads the wait step's length from its duration child, parsed with the invariant culture; without
 * one, duration stays 0.
 */
using System.Globalization;
using System.Xml;

/// <summary>
/// Ends by itself after duration seconds.
/// </summary>
public class TutorialWaitAction : TutorialAction
{
	public float duration;

	public TutorialWaitAction(XmlNodeList xmlNodes) : base(xmlNodes)
	{
		type = TutorialActionType.Wait;
		foreach (XmlNode node in xmlNodes)
		{
			if (node.Name == "duration")
			{
				duration = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
		}
	}
}
