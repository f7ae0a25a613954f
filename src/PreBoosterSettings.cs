/*
 * Adds two chance values and a pre-booster type, read after the base prop fields; the update hook
 * only calls the base one.
 */
using UnityEngine;
using System.Xml;

public class PreBoosterSettings : BasePropSettings {

	public int chance;
	public int chanceNijia;
	public PreBoosterType boosterType;

	public PreBoosterSettings(XmlNode node) : base(node) {}

	protected override void OnParseNode ()
	{
		base.OnParseNode ();

		chance      		= GetInt("chance");
		chanceNijia      	= GetInt("chanceNijia");
		boosterType  		= (PreBoosterType)GetInt("boosterType");

	}

	protected override void UpdateData()
	{
		base.UpdateData();
	}
}
