/*
 * Keys for online settings covering the SDK, ads, review and channel payment switches.
 */
using UnityEngine;

public enum OnlineKeys
{
    SETTINGS_SET,
    Yodo1SDK_GMG,
    KT,
    Review,
    FullScreenAd,
    BannerAd,
    VideoAd_All,
    GMG_Show,
    Channel_Pay_Switch,
    Channel_Pay_Close_List
}
