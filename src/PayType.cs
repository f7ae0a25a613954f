/*
 * Serializable payment methods; appStore is pinned at 99, apart from the others at 0 to 4.
 */
using System;
using UnityEngine;


[Serializable]
public enum PayType
{
    unknow,
    wechat,
    alipay,
    channel,
    carriers,
    appStore = 99

}
