/*
 * Serializable enum choosing carrier billing, quick pay, or both on Android.
 */
using System;
using UnityEngine;


[Serializable]
public enum AndroidPayMode
{
    Carrier,
    QuickPay,
    Both

}
