using System;
using UnityEngine;

public class Coin
{
	/// <summary>
	/// Gets the name of the coin.
	/// </summary>
	/// <returns>The coin name.</returns>
	/// <param name="type">Type.</param>
	public static string GetCoinName (CoinType type)
	{
		// The name is the enum member's identifier, so renaming a member changes the name.
		return type.ToString ();
	}

}
