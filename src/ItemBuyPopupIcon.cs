/*
 * IconBadgeSettings pairs a badge type with a count that defaults to 1, and ItemBuyPopupIcon
 * applies it to an item icon. The icon caches the badge's renderer in Awake, so SetBadge needs
 * Awake to have run first.
 */
using UnityEngine;
using TMPro;

public struct IconBadgeSettings
{
    public IconBadgeType type;
    public int number;

    public IconBadgeSettings(IconBadgeType type, int number = 1)
    {
        this.type = type;
        this.number = number;
    }
}

public class ItemBuyPopupIcon: MonoBehaviour
{
    [Header("Linked Objects")]
    public SpriteRenderer iconSpriteRenderer;
    public GameObject badge;
    public TextMeshPro badgeLabel;
    public TextMeshPro coinCountLabel;
    [Header("Sprites")]
    public Sprite numberBadgeSprite;
    public Sprite okBadgeSprite;
    public Sprite failedBadgeSprite;

    private SpriteRenderer badgeRenderer;

    void Awake()
    {
        badgeRenderer = badge.GetComponent<SpriteRenderer>();
    }

    public void SetIcon(Sprite iconSprite, float scale = 1.0f)
    {
        iconSpriteRenderer.sprite = iconSprite;
        // Writes the scale only when it differs from 1, so an earlier scale stays in place.
        if (scale != 1.0f)
            iconSpriteRenderer.transform.localScale = Vector3.one * scale;
    }

    public void SetBadge(IconBadgeSettings settings)
    {
        IconBadgeType type = settings.type;
        if (type == IconBadgeType.None)
        {
            badge.SetActive(false);
            coinCountLabel.gameObject.SetActive(false);
        }
        else if (type == IconBadgeType.ItemCount)
        {
            // A count above 1 shows a number badge such as x3, fitted to 0.52 units wide. A count
            // of 1 or less hides the badge and leaves the coin label as it was.
            if (settings.number > 1)
            {
                badge.SetActive(true);
                badgeRenderer.sprite = numberBadgeSprite;
                badgeLabel.gameObject.SetActive(true);
                badgeLabel.text = "x" + settings.number;
                coinCountLabel.gameObject.SetActive(false);
                Ixtefen.Utils.FitTextToWidth(badgeLabel, 0.52f);
            }
            else
            {
                badge.SetActive(false);
            }
        }
        else if (type == IconBadgeType.CoinCount)
        {
            // Shows the count in the label beside the icon instead of on the badge.
            if (settings.number > 1)
            {
                badge.SetActive(false);
                coinCountLabel.gameObject.SetActive(true);
                coinCountLabel.text = "x" + settings.number;
            }
            else
            {
                coinCountLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            // Every other type shows the badge with no label: Ok gets the ok sprite, and anything
            // else gets the failed sprite.
            badge.SetActive(true);
            badgeLabel.gameObject.SetActive(false);
            coinCountLabel.gameObject.SetActive(false);
            if (type == IconBadgeType.Ok)
            {
                badgeRenderer.sprite = okBadgeSprite;
            }
            else
            {
                badgeRenderer.sprite = failedBadgeSprite;
            }
        }
    }
}
