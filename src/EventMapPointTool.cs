/*
 * Holds two editable strings, a save path and a file name, with defaults.
 */
using UnityEngine;

public class EventMapPointTool : MonoBehaviour {

	public string savePath = "/_Events/_Map Points Tool";
	public string filename = "MapPoints";
}
