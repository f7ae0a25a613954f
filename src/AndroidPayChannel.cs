/*
 * Serializable enum naming two Android payment channel choices, Channel and Valdedor.
 */
using System;
using UnityEngine;


[Serializable]
public enum AndroidPayChannel
{
    Channel,
    Valdedor

}
