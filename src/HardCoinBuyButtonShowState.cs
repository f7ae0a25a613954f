/// <summary>
/// Which hard coin purchase buttons to show: none, carrier, channel, combinations, or iOS.
/// </summary>
public enum HardCoinBuyButtonShowState
{
       ShowNone,
        ShowCarriersBtn,
        ShowChannelBtn,
        ShowBothCarriersChannelBtn,
        ShowMainChannelCarriersBtn,
        ShowIOSPurchaseBtn
    
}
