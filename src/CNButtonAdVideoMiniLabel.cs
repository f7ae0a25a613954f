/*
 * Shows a reward count as "x" followed by the number, so 50 becomes "x50".
 */
using UnityEngine;

public class CNButtonAdVideoMiniLabel : MonoBehaviour {

	public TMPro.TextMeshPro label;
	
	void Start () {
		Init();
	}
	void Init()
	{
	}
	
	public void SetRewardNum(int num)
	{
		string str = "x" + num.ToString();
		label.text = str;
	}
	
	void Update () {
	
	}
}
