/*
 * Prepares each fragment that has no parent after a split by giving it a Rigidbody, a collider and
 * a Remover. It then pushes the fragment with impulse force and torque, randomly scaling and
 * sign-flipping the horizontal force.
 */
using UnityEngine;
using Ixtefen;

public class BambooStarSlicePiece : MonoBehaviour 
{
	public Vector3 force = new Vector3(-2f, 1.5f, 1f);
	public Vector3 torque = new Vector3(0f, 0f, 15f);
	
	public void PreSplit(Plane[] planes) 
	{

	}
	
	public void PostSplit(GameObject[] newGameObjects) 
	{
        // The int overload of Random.Range excludes 2, so the starting sign is +1 or -1 with even
        // odds.
        int modifier = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;

		foreach (GameObject go in newGameObjects) 
		{
			if (go.transform.parent == null) 
			{
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb == null) 
				{
					rb = go.AddComponent<Rigidbody>();
				}
				if (go.GetComponent<Collider>() == null) 
				{
					go.AddComponent<BoxCollider>();
				}

                go.AddComponent<Remover>();

                // The force field is changed in place, so the jitter and sign flips carry over to
                // every later fragment.
                force.x *= UnityEngine.Random.Range(0.8f, 1.2f);
                force.y *= UnityEngine.Random.Range(0.8f, 1.2f);
                force.x *= modifier;
                modifier *= -1;

				rb.AddForce(force, ForceMode.Impulse);
				rb.AddTorque(torque, ForceMode.Impulse);
			}
		}
	}
}
