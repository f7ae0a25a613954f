/// <summary>
/// Purchasable pack names: starter, three limited packs, super value and luxury.
/// </summary>
public enum PackName
{
    StartPack,
    LimitPack1,
    LimitPack2,
    LimitPack3,
    SuperValuePack,
    LuxuryPack
}
