/*
 * Holds three inspector-filled lists of named sprites for shop props, coins and gift packs. Each
 * public getter runs the same linear lookup on its own list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ShopSpriteVO {
	public string name;
	public Sprite sprite;

	public Sprite GetSpriteWithName(string argName)
	{
		if (argName == name)
			return sprite;
		return null;
	}
}
	
public class CNShopSpriteLib : MonoBehaviour {

	[Header("Prop")]
	public List<ShopSpriteVO> propSpritesList;
	[Header("Coin")]
	public List<ShopSpriteVO> coinSpritesList;
	[Header("Gift Pack")]
	public List<ShopSpriteVO> giftPackSpritesList; 
	
	public Sprite GetPropSpriteWithName(string argName)
	{
		return GetSpriteWithListAndName(propSpritesList, argName);
	}
	
	public Sprite GetCoinSpriteWithName(string argName)
	{
		return GetSpriteWithListAndName(coinSpritesList, argName);
	}
	
	public Sprite GetGiftPackSpriteWithName(string argName)
	{
		return GetSpriteWithListAndName(giftPackSpritesList, argName);
	}
	
	/// <summary>
	/// The name comparison is ordinal and case-sensitive, and the first match wins if names repeat.
	/// When nothing matches, the method logs an error and returns null, so callers must handle a
	/// missing sprite.
	/// </summary>
	private Sprite GetSpriteWithListAndName(List<ShopSpriteVO> sList, string argName)
	{
		for (int i = 0; i < sList.Count; i++)
		{
			if (string.Equals(argName, sList[i].name))
			{
				return sList[i].sprite;
			}
		}
		Debug.LogError("Shop Sprite Lib Can't find sprite!!!");
		return null;
	}
}
