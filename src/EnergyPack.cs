/*
 * Energy pack sizes in order: small, mid and large, from zero.
 */
using UnityEngine;

public enum EnergyPack
{
    EnergyPackSmall, 
    EnergyPackMid, 
    EnergyPackLarge
}
