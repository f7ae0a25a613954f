/// <summary>
/// HardCoin starts at 1, so the default value 0 matches no prop category.
/// </summary>
public enum PropType
{
    HardCoin = 1,
    SoftCoin,
    EnergyPack,
    InGameItem,
    GiftPack,
    QuickItem,
    PreBoost
}
