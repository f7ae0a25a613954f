using UnityEngine;

/// <summary>
/// Removes a piece thrown off the board: destroys its object 5 seconds after it starts, by then
/// fallen out of sight. model is the part that shows.
/// </summary>
public class Remover : MonoBehaviour {
	public const float lifeTime = 5f;

	public GameObject model;

	void Start()
	{
		Destroy(gameObject, lifeTime);
	}
}
