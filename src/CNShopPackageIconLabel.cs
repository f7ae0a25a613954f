/*
 * Writes each string onto the label at the same index and sets every label's font size to 6;
 * strArr needs at least as many entries as there are labels.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class CNShopPackageIconLabel : MonoBehaviour
{
	public TextMeshPro[] packageLabelsList;

	 public CNShopPackageIconLabel()
	{
	}
	
	public void  Init(string[]strArr)
	{
		for (int i = 0; i < packageLabelsList.Length; i++)
		{
			packageLabelsList[i].text = strArr[i];
			packageLabelsList[i].fontSize = 6;
		}
	}
}
