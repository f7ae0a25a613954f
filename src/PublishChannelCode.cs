public enum PublishChannelCode
{

    /// <summary>
    /// 内置：无判断方式
    /// </summary>
    Default, 
    /// <summary>
    /// 中国移动
    /// </summary>
    CMCC,
    /// <summary>
    /// 中国电信
    /// </summary>
    CT, 
    /// <summary>
    /// 中国联通
    /// </summary>
    CU,
    /// <summary>
    /// Others is 4 and AppStore is 5.
    /// </summary>
    Others, 
    AppStore

}
