/// <summary>
/// Reward key strings for coins, yinyang, three energy pack sizes, limited packs one to three,
/// super value and luxury packs, and level unlock; each value is its member name in lowercase, e.g.
/// LimitPack2 is "limitpack2".
/// </summary>
public static class KTDeeplingReward
{
    public const	string	RewardCoin		=	"rewardcoin";
    public const	string	RewardYinyang	=	"rewardyinyang";
    public const	string	RewardEnergySmall		=	"rewardenergysmall";	
    public const	string	RewardEnergyMid		=	"rewardenergymid";
    public const	string	RewardEnergyLarge		=	"rewardenergylarge";
    public const string LimitPack1 = "limitpack1";
    public const string LimitPack2 = "limitpack2";
    public const string LimitPack3 = "limitpack3";
    public const string SuperValuePack = "supervaluepack";
    public const string LuxuryPack = "luxurypack";
    public const	string	RewardUnlockLevel		=	"rewardunlocklevel";
}
