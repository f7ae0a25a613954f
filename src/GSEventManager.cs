/*
 * Static events for store receipts and their validation, screen locking, store badges, friends,
 * messages, Facebook state, leaderboards and news items. Subscribers add handlers to the events,
 * and the raise methods below invoke those handlers synchronously, in the order they were added,
 * on the caller's thread.
 */
using System;

/// <summary>
/// Static hub for store, screen-lock, social and news events. Each trigger checks for null, so
/// firing an event with no subscribers does nothing.
/// </summary>
public class GSEventManager {

	/// <summary>
	/// Handlers of the three purchase events get the DLPurchase that the event concerns.
	/// </summary>
	public delegate void IAPValidation(DLPurchase purchase);
	public delegate void SessionDataUpdatedDelegate();

	/// <summary>
	/// Being static, each event keeps its handlers' objects referenced until they unsubscribe.
	/// </summary>
	public static event IAPValidation OnIAPReceiptReceived;
	public static event IAPValidation OnIAPValidationSuccess;
	public static event IAPValidation OnIAPValidationFail;
	public static event Action OnScreenLock;
	public static event Action OnScreenUnlock;
	public static event Action OnStoreBadgesChanged;
	public static event Action OnFriendsListUpdated;
	public static event Action OnMessagesUpdated;
	public static event Action OnMessageStatusUpdated;
	public static event Action<bool> OnFacebookAuthChange;
	public static event Action<bool> OnFacebookLoginPossibleChanged;
	public static event Action<string, int> OnLeaderboardUpdated;
	public static event Action<string, int> OnLeaderboardUpdateFailed;
	public static event SessionDataUpdatedDelegate OnNewsItemsChanged;

	/// <summary>
	/// A purchase raiser passes the same DLPurchase object to every handler.
	/// </summary>
	public static void IAPReceiptReceived(DLPurchase purchase) { if (OnIAPReceiptReceived != null) OnIAPReceiptReceived(purchase); }
	public static void IAPValidationSuccess(DLPurchase purchase) { if (OnIAPValidationSuccess != null) OnIAPValidationSuccess(purchase); }
	public static void IAPValidationFail(DLPurchase purchase) { if (OnIAPValidationFail != null) OnIAPValidationFail(purchase); }
	public static void ScreenLock() { if (OnScreenLock != null) OnScreenLock(); }
	public static void ScreenUnlock() { if (OnScreenUnlock != null) OnScreenUnlock(); }
}
