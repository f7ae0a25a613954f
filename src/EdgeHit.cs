/*
 * Value type that carries a float scalar and two edges, splitA and splitB.
 */
using UnityEngine;

public struct EdgeHit
{
    public float scalar;
    public Edge splitA;
    public Edge splitB;
}
