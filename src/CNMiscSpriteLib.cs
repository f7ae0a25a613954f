/*
 * Keeps an inspector-filled list of named sprites for the main menu and looks one up by exact
 * name.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MiscSpriteVO {
	public string name;
	public Sprite sprite;

	public Sprite GetSpriteWithName(string argName)
	{
		if (argName == name)
			return sprite;
		return null;
	}
}
	
public class CNMiscSpriteLib : MonoBehaviour {

	[Header("MainMenu")]
	public List<MiscSpriteVO> mainMenuSpritesList;
	
	public Sprite GetMainMenuSpriteWithName(string argName)
	{
		return GetSpriteWithListAndName(mainMenuSpritesList, argName);
	}
	
	/// <summary>
	/// The scan is linear and returns the first entry with a matching name. When nothing matches,
	/// it logs an error and returns null.
	/// </summary>
	private Sprite GetSpriteWithListAndName(List<MiscSpriteVO> sList, string argName)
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
