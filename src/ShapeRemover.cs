using UnityEngine;

/// <summary>
/// Sits on the mesh of a removed shape and destroys gameObjectWillDestroy (the whole removed shape)
/// as Remover does.
/// </summary>
public class ShapeRemover : MonoBehaviour {
	public GameObject gameObjectWillDestroy;

	void Start()
	{
		Destroy(gameObjectWillDestroy, Remover.lifeTime);
	}
}
