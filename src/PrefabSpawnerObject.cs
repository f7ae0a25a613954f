/*
 * Serializable description of a prefab instance: its name, prefab, position, scale and parent.
 */
using UnityEngine;

[System.Serializable]
public struct PrefabSpawnerObject
{
    public string name;
    public GameObject prefab;
    public Vector3 position;
    public Vector3 scale;
    public Transform parent;
}
