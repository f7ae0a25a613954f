/// <summary>
/// Quick items: revive, plus the five boosters Shield through PowerSlash.
/// </summary>
public enum QuickItemType
{
    Revive,
    Shield,
    Bomb,
    Thunderbolt,
    DragonBreath,
    PowerSlash
}
