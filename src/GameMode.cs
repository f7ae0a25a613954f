using UnityEngine;

public enum GameMode
{
   Standard,
   Boss
}
