using Yodo1.Android.Module;

public class CNUIShowHelper
{       

    private CNUIShowHelper() { }

    static CNUIShowHelper _instance = null;

    static readonly object padlock = new object();

    /// <summary>
    /// Public and mutable. Changing it moves both the visibility cap and the cutoff for showing
    /// both buttons.
    /// </summary>
    public static int androidMainChannelPayLimit = 30;

    public static string WEIXIN_CHANNEL_CODE = "TXWX";

    public static CNUIShowHelper Instance
    {
        get
        {
            // The lock lets only one thread create the instance.
            lock(padlock)
            {
                if (_instance == null)
                {
                    _instance = new CNUIShowHelper();
                }

                return _instance;
            	
            }
        }
    }


    static AndroidPayMode androidPayMode
    {
        // The pay mode is fetched again on every read, not cached.
        get { return AndroidChannelSettings.GetPayMode(string.Empty); }
    }


    public static bool IsAndroidMainChannel
    {
        get
        {
            switch (Yodo1SDK.publishChannelCode)
            {
                case PublishChannelCode.CMCC:
                case PublishChannelCode.CT:
                case PublishChannelCode.CU: return true;
                default: return false;
            }
        }
    }

    static bool MainChannelItemShow(float cost)
    {
        // Both bounds are inclusive: 0 and 30 pass, 30.5 does not.
        if (cost <= androidMainChannelPayLimit && cost >= 0)
        { return true; }
        else
        { return false; }
    }


    static HardCoinBuyButtonShowState MainChannelStyleButtonState
    {
        get
        {
            if (IsAndroidMainChannel)
                    return HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn;
            else
                    return HardCoinBuyButtonShowState.ShowCarriersBtn;
        }
    }

    public static bool isAndroidPlatform
    {
        get
        {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A negative cost is always hidden. Main channels, Carrier, and a disabled channel pay all
    /// cap the price at androidMainChannelPayLimit; the other cases have no upper limit.
    /// </summary>
    public static bool IsPurchaseItemShow(float cost)
    {
        if (cost < 0)
        {
            return false;
        }
        else
        {
            // if Main Channel Show
            if (IsAndroidMainChannel)
                return MainChannelItemShow(cost);

            // if form sub-channel and sub-channel pay mode is TIANXIA ONLY (選單)
            if (androidPayMode == AndroidPayMode.Carrier)
                return MainChannelItemShow(cost);

            // if form sub-channel and sub-channel pay mode is QuickPay ONLY (01哪吒)
            if (androidPayMode == AndroidPayMode.QuickPay)
                return true;

            // if main+sub channel pay mode is Auto (02.08.09 部分選單,部分哪吒)
            if (OnlineParams.IsChannelPayEnabled == false)
                return MainChannelItemShow(cost);

            return true;
        }

    }

    public static HardCoinBuyButtonShowState GetShowPurchaseButtonState(float cost)
    {

        // The branch order below mirrors IsPurchaseItemShow, so a change to one must be matched in
        // the other.
        if (!IsPurchaseItemShow(cost))
        {
            return HardCoinBuyButtonShowState.ShowNone;
        }
        else
        {
            // if Main Channel Show
            if (IsAndroidMainChannel)
                return MainChannelStyleButtonState;

            // if form sub-channel and sub-channel pay mode is TIANXIA ONLY (選單)
            if (androidPayMode == AndroidPayMode.Carrier)
                return MainChannelStyleButtonState;

            // if form sub-channel and sub-channel pay mode is QuickPay ONLY (01哪吒)
            if (androidPayMode == AndroidPayMode.QuickPay)
                return HardCoinBuyButtonShowState.ShowChannelBtn;

            // if main+sub channel pay mode is Auto (02.08.09 部分選單,部分哪吒)
            if (OnlineParams.IsChannelPayEnabled == false)
                return MainChannelStyleButtonState;

            // Reached only off the main channels, with pay mode neither Carrier nor QuickPay,
            // and channel pay enabled. A cost of 30 shows both carrier and channel buttons; 31
            // shows the channel button only.
            if (cost <= androidMainChannelPayLimit)
                return HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn;
            else
                return HardCoinBuyButtonShowState.ShowChannelBtn;
           
        }
    }

    public static bool IsSubChannelPurchaseContainsCarriers(float cost)
    {
        HardCoinBuyButtonShowState showBtnState = GetShowPurchaseButtonState(cost);
        switch (showBtnState)
        {
            case HardCoinBuyButtonShowState.ShowCarriersBtn:
            case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn:
            case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn: return true;
            default: return false;
        }
    }

    public static bool isStartPackActive
    {
        get
        {
            if (!isAndroidPlatform)
            {
                return true;
            }
            else
            {
                // On Android the start pack is active only when a carrier button would be offered
                // for its cost.
                int cost = CNShopDataManager.Instance.GetPackageItemWithName(PackName.StartPack).packageCost;
                return IsSubChannelPurchaseContainsCarriers(cost);
            }
        }
    }

    public static bool isWeiXinChannel
    {
        get
        {
            if (!isAndroidPlatform)
            {
                return false;
            }
            else
            {
                string channelCode = Yodo1SDK.ChannelCodeKey;
                if (channelCode == string.Empty)
                {
                    return false;
                }
                return channelCode == WEIXIN_CHANNEL_CODE;
            }
        }
    }

}
