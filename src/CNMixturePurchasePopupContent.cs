/*
 * Shows a choice between Alipay and WeChat. The chosen PayType goes to the callback passed to
 * Init, and then the popup closes; closing without a choice cancels the purchase through
 * PurchaseManager. onCNMixturePurchasePopupClose fires whenever the popup leaves the screen.
 */
using UnityEngine;
using Ixtefen;
using System;

public class CNMixturePurchasePopupContent : PopupContent {

    [Header("LinkObject")]
    public StandardButton zhiFuBaoButton;
    public StandardButton weiXinButton;
    Action<PayType> callBack;

    public Action onCNMixturePurchasePopupClose;

    public void Init(Action<PayType> callBack) {
        this.callBack = callBack;
    }

    /// <summary>
    /// callBack is invoked without a null check, so Init must be called before either button is
    /// pressed.
    /// </summary>
    protected virtual void On_ButtonUp(Button button) {
        if (button.buttonName == "ZhiFuBao"){
            print("On_ButtonUp");
            callBack(PayType.alipay);
            popup.Close();
        }else if(button.buttonName == "WeiXin") {
            print("On_ButtonUp");
            callBack(PayType.wechat);
            popup.Close();
        }
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        PurchaseManager.Cancel();
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
        if (onCNMixturePurchasePopupClose!=null) {
            onCNMixturePurchasePopupClose();
        }
    }
}
