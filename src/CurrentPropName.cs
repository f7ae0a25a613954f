/*
 * Serializable names of purchasable props: boosters, soft coin packs and energy packs.
 */
using System;

[Serializable]
public enum CurrentPropName
{
    Shield,
    Bomb,
    Thunderbolt,
    DragonBreath,
    PowerSlash,
    SoftCoinMediumPack,
    SoftCoinLargePack,
    SoftCoinMegaPack,

    EnergyPackSmall,
    EnergyPackMid,
    EnergyPackLarge

}
