/*
 * Contract for a platform SDK wrapper: setup, parameter and device id lookups, and store
 * operations (product list, purchase, restore) whose results come back through callbacks rather
 * than return values.
 */
using System;
using System.Collections.Generic;

public interface IYodo1SDK
{
    void Init();

    string GetUmengParam(string key);

    string GetDeviceId();

    void GetProductList(Action<List<ProductData>> callback);

    void Purchase(string productId, Action<PurchaseReslut> callback);

    void RestorePurchase(Action<List<ProductData>> callback);

    void OnExit();

    void ShowMoreGames();
    PublishChannelCode GetChannelCode();
}
