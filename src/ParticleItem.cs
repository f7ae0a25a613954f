/*
 * Pairs a particle system with a runtime-only isAlive flag that starts true.
 */
using UnityEngine;

[System.Serializable]
public class ParticleItem {
	public ParticleSystem particle;
	[System.NonSerialized]
	public bool isAlive = true;
}
