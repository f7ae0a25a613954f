/*
 * Holds two untyped callbacks, one for a receipt and one for a finished purchase.
 */
using System;
public class PurchaseEventManager {
    public Action<object> OnGetReceipt;
    public Action<object> OnPurchaseComplete;
}
