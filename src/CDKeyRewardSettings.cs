using UnityEngine;
using System.Xml;

public class CDKeyRewardSettings : BasePropSettings {

	/// <summary>
	/// Gets the name of this property. 
	/// </summary>
	/// <value>The  property name.</value>
	public new string name;
	/// <summary>
	/// Gets or sets the type of this booster.
	/// </summary>
	/// <value>The type of the booster.</value>
	public BoosterType boosterType;
	/// <summary>
	/// Gets or sets the amount.
	/// </summary>
	/// <value>The amount we have got.</value>
	public new int amount;

	public CDKeyRewardSettings(XmlNode node) : base(node) {}

	protected override void OnParseNode ()
	{
		base.OnParseNode ();
		// These assign the fields declared with new here, which hide the base name and amount, so
		// code reading through a BasePropSettings reference sees the base values.
		name = GetString ("name");
		amount = GetInt ("amount");
		// Booster type is read from the node as a plain integer and cast without range checking.
		boosterType = (BoosterType)GetInt("boosterType");
	}
}
