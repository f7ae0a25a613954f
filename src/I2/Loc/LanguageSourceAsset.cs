/*
 * Localization enums: term value kinds, spreadsheet update modes, and byte flags for
 * auto-translated entries.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
	public enum eTermType		{ Text=0, Font, Texture, AudioClip, GameObject, Sprite, TextMeshPFont, Object };
	
	public enum eSpreadsheetUpdateMode
	{
		None = 0,
		Replace,
		Merge,
		AddNewTerms
	}
	
	public enum TranslationFlag : byte
	{
		AutoTranslated_Normal	= 1<<0,
		AutoTranslated_Touch	= 1<<1,
		/// <summary>
		/// 255 sets every bit, so it includes Normal (1), Touch (2) and all other bits.
		/// </summary>
		AutoTranslated_All		= 255
	}
}
