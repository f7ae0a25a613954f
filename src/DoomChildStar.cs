/*
 * A star variant that sets its type to DoomChild after the base Awake.
 */
using UnityEngine;

public class DoomChildStar : Star
{
	protected override void Awake ()
	{
		base.Awake();
		_type = StarType.DoomChild;
	}
}
