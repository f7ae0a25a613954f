/*
 * A star variant that sets its type to Big after the base Awake.
 */
using UnityEngine;

public class BigStar : Star
{	
	protected override void Awake ()
	{
		base.Awake();
		_type = StarType.Big;
	}
}
