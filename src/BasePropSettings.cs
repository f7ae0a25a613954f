/*
 * Reads a shop item's common fields from an XML node and applies a percentage discount to its
 * cost. The constructor runs the virtual parse step and then the virtual update hook, so
 * subclasses extend parsing by overriding OnParseNode and calling the base version first.
 */
using UnityEngine;
using System.Xml;

public class BasePropSettings : XmlData
{
	public string 			id;
	public string 			name;
	public int 				cost;
	public int				costOriginal;
	public CoinType 		coinType;
	public int 				discount;
	public int             	amount;
	public PropType         type;

	public BasePropSettings(XmlNode node) : base(node)
	{
		if(node == null)
		{
            Debug.Log(">>>>> Xml Node is Null");
			return;
		}

		OnParseNode();
		UpdateData();
	}

	public bool isDiscount
	{
		get
		{
			return discount < 100;
		}
	}

	protected virtual void OnParseNode()
	{
		if(node == null)
			return;

		id 			= XmlDataHelper.GetAtrribiute(node, "id");
		name 		= XmlDataHelper.GetStringFromChild(node, "name");
		type 		= (PropType)XmlDataHelper.GetIntFromChild(node, "type");
		cost 		= XmlDataHelper.GetIntFromChild(node, "cost");
		coinType 	= (CoinType)XmlDataHelper.GetIntFromChild(node, "coinType");
		discount 	= XmlDataHelper.GetIntFromChild(node, "discount");
		amount 		= XmlDataHelper.GetIntFromChild(node, "amount");
        costOriginal = cost;
        // A discount below 100 is a percentage of the price: cost 25 at discount 90 becomes
        // ceil(22.5) = 23, while costOriginal keeps 25.
        if (isDiscount){
            cost = Mathf.CeilToInt(cost * discount * 0.01f);
        }
		

	}


	//更新数据
	protected virtual void UpdateData()
	{

	}
}
