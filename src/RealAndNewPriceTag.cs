/*
 * Exposes two price text labels and one material for assignment in the Unity inspector.
 */
using UnityEngine;
using TMPro;

public class RealAndNewPriceTag : MonoBehaviour
{
	[Header("Linked Objects")]
	public TextMeshPro realPriceLabel;

	public TextMeshPro newPriceLabel;

	[Header("Materails")]
	public Material priceOverLineMaterial;

	public void Init()
	{
	}
}
