/// <summary>
/// A player's best result on one level: stars and score.
/// </summary>
public class LevelProgressData
{
    public int stars;
    public int score;

    public LevelProgressData(int aStars, int aScore)
    {
        stars = aStars;
        score = aScore;
    }

    public void Change(int aStars, int aScore)
    {
        stars = aStars;
        score = aScore;
    }
}
