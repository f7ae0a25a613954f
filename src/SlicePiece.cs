/*
 * Prepares each fragment that has no parent after a split with a Remover, a Rigidbody and a
 * collider, then applies impulse force and torque. By default it uses the fixed force and torque
 * fields. Once random mode is enabled, it uses per-axis random values between those fields and the
 * given maxima.
 */
using System;
using UnityEngine;

public class SlicePiece : MonoBehaviour {
	/// <summary>
	/// Random mode stays off until EnableRandomForce or EnableRandomTorque is called.
	/// </summary>
	private bool addRandomForce;
	private bool addRandomTorque;
	private Vector3 maxForce;
	private Vector3 maxTorque;
	
	public Vector3 force = Vector3.zero;
	public Vector3 torque = Vector3.zero;
	
	public void EnableRandomForce (Vector3 aMaxForce) {
		addRandomForce = true;
		maxForce = aMaxForce;
	}
	
	public void EnableRandomTorque (Vector3 aMaxTorque) {
		addRandomTorque = true;
		maxTorque = aMaxTorque;
	}
	
	public void PreSplit(Plane[] planes) {
	}

	public void PostSplit(GameObject[] newGameObjects) {
		foreach (GameObject go in newGameObjects) {
			if (go.transform.parent == null) {
                go.AddComponent<Remover>();

				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb == null) {
					rb = go.AddComponent<Rigidbody>();
				}

				if (go.GetComponent<Collider>() == null) {
					go.AddComponent<BoxCollider>();
				}

				// A zero vector skips the push entirely, so random mode has no effect while the
				// base force is zero.
				if (force.x != 0 || force.y != 0 || force.z != 0) {
					if (addRandomForce) {
						// Each axis is drawn between the base value and the maximum. For example,
						// force (1, 2, 0) with maximum (3, 2, 0) gives x from 1 to 3 and y exactly
						// 2.
						rb.AddForce(new Vector3(
							UnityEngine.Random.Range(force.x, maxForce.x),
							UnityEngine.Random.Range(force.y, maxForce.y),
							UnityEngine.Random.Range(force.z, maxForce.z)), ForceMode.Impulse);
					}
					else {
						rb.AddForce(force, ForceMode.Impulse);
					}
				}

				if (torque.x != 0 || torque.y != 0 || torque.z != 0) {
					// Torque follows the same rule, with torque as the lower bound and maxTorque
					// as the upper.
					if (addRandomTorque) {
						rb.AddTorque(new Vector3(
							UnityEngine.Random.Range(torque.x, maxTorque.x),
							UnityEngine.Random.Range(torque.y, maxTorque.y),
							UnityEngine.Random.Range(torque.z, maxTorque.z)), ForceMode.Impulse);
					} else {
						rb.AddTorque(torque, ForceMode.Impulse);
					}
				}
			}
		}
	}
}
