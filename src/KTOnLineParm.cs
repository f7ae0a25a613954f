/// <summary>
/// Lowercase key strings for store sections, the new starter package, and video energy or coin
/// rewards; each value is its member name lowercased.
/// </summary>
public static class KTOnLineParm
{
    public const    string  StorePackage        =   "storepackage";
    public const    string  StoreCoin       =   "storecoin";
    public const    string  StoreProp        =   "storeprop";
    public const    string  NewStarterPackage       =   "newstarterpackage";
    public const    string  VideoAddEnergy      =   "videoaddenergy";
    public const    string  VideoAddCoin        =   "videoaddcoin";
}
