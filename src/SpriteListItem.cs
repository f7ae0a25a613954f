using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sprite with a name, for inspector lists.
/// </summary>
[System.Serializable]
public class SpriteListItem {
	public string name;
	public Sprite sprite;

	/// <summary>
	/// The sprite of the first item with the name, or null.
	/// </summary>
	public static Sprite GetSprite (List<SpriteListItem> list, string name) {
		foreach (SpriteListItem item in list) {
			if (item.name == name) {
				return item.sprite;
			}
		}
		return null;
	}
}
