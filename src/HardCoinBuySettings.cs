/*
 * Extends the base prop parsing with a sprite, an enabled flag, a badge flag and a bonus that is
 * added to the bought amount.
 */
using UnityEngine;
using System.Xml;

public class HardCoinBuySettings : BasePropSettings 
{
	public string         	sprite;
	public bool            	enabled;
    public int 				bonus;
    public bool				useBadge;
	public int             	amountTotal;

	public bool hasBonus
	{
		get{ return bonus > 0;}
	}

	public HardCoinBuySettings(XmlNode node) : base(node) {}

	protected override void OnParseNode ()
	{
		base.OnParseNode ();

		if(node == null)
			return;

        sprite          = GetString("sprite");
		enabled         = GetBool("enabled");
        bonus 			= GetInt("bonus");
        useBadge 		= GetBool("badge");
		// amount is already set by the base parse, so 100 with bonus 20 gives 120.
		amountTotal 	= amount + bonus;


	}
}
