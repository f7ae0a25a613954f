/*
 * Activates one of three purchase-option groups, picked by the pay mode that
 * AndroidChannelSettings.GetPayMode returns. It then passes button-up messages from its buttons on
 * to a receiver object.
 */
using UnityEngine;

public class MixturePurchaseButton : MonoBehaviour
{
    [Header("Link GameObject")]
    public GameObject onlyQuick;
    public GameObject onlyMsg;
    public GameObject bothChoise;

    [Header("ReceiverObject")]
    public GameObject receiverGameObject;

    [Header("Button")]
    public StandardButton onlyMsgButton;
    public StandardButton onlyQuickButton;
    public StandardButton bothMsgButton;
    public StandardButton bothQuickButton;

    void Awake()
    {
        Init();
    }
    void Init()
    {        
        // Everything is hidden first so only the group for the mode ends active; a mode outside
        // the three cases leaves all three hidden.
        onlyQuick.SetActive(false);
        onlyMsg.SetActive(false);
        bothChoise.SetActive(false);
        
        AndroidPayMode mode = GetButtonMode();
        switch(mode)
        {
            case AndroidPayMode.Both:
                bothChoise.SetActive(true);
                break;
            case AndroidPayMode.Carrier:
                onlyMsg.SetActive(true);
                break;
            case AndroidPayMode.QuickPay:
                onlyQuick.SetActive(true);
                break;
        }
    }

    AndroidPayMode GetButtonMode() {
        return AndroidChannelSettings.GetPayMode(string.Empty);
    }

    /// <summary>
    /// Receives the pressed Button through Unity messaging, logs the two known names, and forwards
    /// the same button to the receiver's On_ButtonUp; DontRequireReceiver suppresses the error when
    /// nothing handles it.
    /// </summary>
    void On_ButtonUp(Button button)
    {
        if (button.buttonName == "Quick Purchase")
        {
            print("Quick Purchase");
        }
        else if (button.buttonName == "Msg Purchase")
        {
            print("Msg Purchase");
        }

        if (receiverGameObject != null)
        {
            // The function we want to call
            receiverGameObject.SendMessage("On_ButtonUp", button, SendMessageOptions.DontRequireReceiver);
        }
    }
}
