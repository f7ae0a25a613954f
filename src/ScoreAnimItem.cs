/*
 * Pairs a title with an integer score, both set once by the constructor.
 */
using UnityEngine;
using I2.Loc;

internal class ScoreAnimItem
{
    public string title;
    public int score;

    public ScoreAnimItem(string aTitle, int aScore)
    {
        title = aTitle;
        score = aScore;
    }
}
