/*
 * Base behaviour for one shop section: Init caches the data and API singletons, LogEvent builds
 * colon-separated purchase analytics events, and subclasses hook their event subscriptions into
 * the Unity enable/disable lifecycle.
 */
using UnityEngine;

public class CNShopSubContent : MonoBehaviour {

    public CNShopContent parentShopContent;

    public string contentName;

    public CoinType coinType;

    protected string refererInfo;

    protected DataManager dataManager;

    protected GameAPI gameAPI;

    private bool _isOtherItemWaitingForPurchase = false;

    public virtual void Init (string refererInfo) {
        this.dataManager = DataManager.Instance;
        this.gameAPI = GameAPI.Instance;
    }

    public void InitAnalyticsArgs (string aRefererInfo) {
        refererInfo = aRefererInfo;
    }

    /// <summary>
    /// For example, hard coin, item "Gems", event "Start" and referer "Menu" give
    /// "Purchase:HardCoin:Gems:Start:Menu". A null or empty item name drops its segment. The
    /// referer comes from InitAnalyticsArgs, so until that runs the event ends in an empty field.
    /// </summary>
    protected void LogEvent (string eventName, string itemName) {
        string analyticsEvent = "Purchase:" + (this.coinType == CoinType.Hard ? "HardCoin" : "SoftCoin") + ":";
        if (!string.IsNullOrEmpty(itemName)) {
            analyticsEvent += itemName + ":";
        }
        analyticsEvent += eventName + ":" + refererInfo;
        AnalyticsManager.LogEvent(analyticsEvent);
    }

    protected virtual void OnEnable () {
        this.SubscribeEvents();
    }
    
    protected virtual void OnDisable () {
        this.UnsubscribeEvents();
    }

    /// <summary>
    /// Destroying an enabled object runs OnDisable first, so UnsubscribeEvents can run twice and
    /// overrides must tolerate a repeat call.
    /// </summary>
    protected virtual void OnDestroy () {
        this.UnsubscribeEvents();
    }

    protected virtual void SubscribeEvents () {}
    protected virtual void UnsubscribeEvents () {}
}
