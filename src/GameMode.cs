/*
 * Game modes; Normal and Ballistics alias Standard (0), so only Standard and Boss (1) differ.
 */
using UnityEngine;

public enum GameMode
{
   Standard,
   Normal = Standard,
   Ballistics = Standard,
   Boss
}
