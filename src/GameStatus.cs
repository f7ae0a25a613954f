/*
 * Game lifecycle states, from initializing through playing to level completed or game over.
 */
using UnityEngine;

public enum GameStatus
{
    Initializing,
    Starting,
    Playing,
    LevelCompleted,
    GameOver
}
