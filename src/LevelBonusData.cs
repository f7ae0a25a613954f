/// <summary>
/// Serializable bonus entry for a level: a bonus type, a percentage and an enabled flag, with a
/// comma-separated text form and a copy method.
/// </summary>
[System.Serializable]
public class LevelBonusData
{
    public BonusType type;
    public float percentage;
    public bool enabled = true;

    public LevelBonusData(BonusType aType, float aPercantage, bool anEnabled = true)
    {
        type = aType;
        percentage = aPercantage;
        enabled = anEnabled;
    }

    public string GetXMLString()
    {
        // The type is written as its int, and the invariant culture keeps the decimal point, e.g.
        // Bomb at 12.5 gives "1,12.5".
        return (int)type + "," + percentage.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public LevelBonusData Clone()
    {
        return new LevelBonusData(type, percentage, enabled);
    }
}
