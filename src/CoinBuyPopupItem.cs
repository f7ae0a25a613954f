/*
 * One row of the coin store list, made of an icon, a count label and two buttons. SetAsSoftCoin
 * sets the row up to sell an amount of soft coins for a hard-coin price. Its purchase button then
 * broadcasts to the given container under the row's coin key. SetHardCoinCost puts a price on the
 * standard button and caches the text the button ends up showing. While enabled, the row listens
 * for store badge changes.
 */
using UnityEngine;
using TMPro;

public class CoinBuyPopupItem : MonoBehaviour {

    public static readonly string notAvailableString = "N/A";

    private string _coinKey;
    private string _hardCoinCost;

    // Linked objects
    [Header("Linked Objects")]
    public SpriteRenderer icon;
    public TextMeshPro countLabel;
    public StandardButton standartButton;
    public PurchaseButton purchaseButton;
    public TextBadge infoBadge;
    public TextBadge discountBadge;

    public string coinKey {
        get {
            return _coinKey;
        }
    }

    public string hardCoinCost {
        get {
            return _hardCoinCost;
        }
    }

    public void SetAsHardCoin() {
    }

    public void SetHardCoinCost(string priceStr) {
        standartButton.SetPrice(priceStr);
        // The text is read back from the button, so the cache holds the string the button actually
        // shows.
        _hardCoinCost = standartButton.text;
    }

    public void SetAsSoftCoin(Sprite iconSprite, int amount, int cost, string coinKey, GameObject container) {
        this._coinKey = coinKey;
        icon.sprite = iconSprite;

        countLabel.fontSize = 3.6f;
        countLabel.characterSpacing = 0f;
        countLabel.text = amount.ToString();

        purchaseButton.gameObject.SetActive(true);
        purchaseButton.SetPrice(cost, CoinType.Hard);
        // The button name is the coin key, so the receiving container can tell which row was
        // pressed.
        purchaseButton.buttonName = coinKey;
        purchaseButton.useBroadcast = true;
        purchaseButton.receiverGameObject = container;

        UpdateBadges();
    }

    public void SetActive(bool active) {
        // Both buttons are switched together, whichever of them the row shows.
        standartButton.isActive = active;
        purchaseButton.isActive = active;
    }

    private void UpdateBadges() {
    }

    protected virtual void OnEnable() {
        SubscribeEvents();
    }

    protected virtual void OnDisable() {
        UnsubscribeEvents();
    }

    protected virtual void OnDestroy() {
        UnsubscribeEvents();
    }

    protected virtual void SubscribeEvents() {
        GSEventManager.OnStoreBadgesChanged += UpdateBadges;
    }

    protected virtual void UnsubscribeEvents() {
        // Runs from both OnDisable and OnDestroy; removing a handler that is not subscribed has no
        // effect on a C# delegate.
        GSEventManager.OnStoreBadgesChanged -= UpdateBadges;
    }
}
