/*
 * Renders a booster's corner badge in one of four states chosen by SetNumber: a positive count, a
 * '+' purchase marker, a soft-coin marker, or a hard-coin price read from the booster's quick item
 * in DataManager. The two coin flags are set through UseSoftCoin and UseHardCoin, and each
 * re-renders with the stored number when its flag changes. Layout helpers move and rescale the
 * badge and label for the count and hard-coin states.
 */
using UnityEngine;

public class BoosterButtonBadge : MonoBehaviour
{
    private DataManager dataManager;
    
    public BoosterType boosterType;
    
    /// <summary>
    /// The two flags are meant to be exclusive; with both set, SetNumber only logs an error and
    /// leaves the display as it was.
    /// </summary>
    private bool _usesSoftCoin;

    private bool _usesHardCoin;

    
    [Header("Linked Objects")]
    
    public SpriteRenderer bgRenderer;

    public TMPro.TextMeshPro label; 

    [Header("Sprites")]
    public Sprite numberBgSprite;

    public Sprite purchaseBgSprite;

    public Sprite softCoinBgSprite;

    public Sprite hardCoinBgSprite;

    public Material blackBorder;

    public Material white;
    private InGameItemCost inGameItemCost;

    private int _number;

    public int number
    {
        get { return _number; }
        set { SetNumber(value); }
    }

    public bool usesSoftCoin
    {
        get { return _usesSoftCoin; }
        set { UseSoftCoin(value); }
    }
    
    public bool usesHardCoin
    {
        get { return _usesHardCoin; }
        set { UseHardCoin(value); }
    }

    public void UseSoftCoin(bool use)
    {
        // Returns early when the value is unchanged, so repeated calls do not re-render.
        if (use == _usesSoftCoin)
            return;

        _usesSoftCoin = use;
        UpdateNumber();
    }
    
    public void UseHardCoin(bool use)
    {
        if (use == _usesHardCoin)
            return;

        _usesHardCoin = use;
        UpdateNumber();
    }


    public void Init()
    {
        usesSoftCoin = false;
    }

    public virtual void SetNumber(int number)
    {
        _number = number;

        // Every call reactivates the badge, which undoes a previous Hide.
        gameObject.SetActive(true);
        if (number > 0)
        {
            // SetFontInit sets size 9 and a label position, and the next lines overwrite both; its
            // badge position, scale, alignment and material still apply.
            SetFontInit();
            label.text = number.ToString();
            label.fontSize = 4.6f;
            label.transform.localPosition = new Vector3(0,-0.07f + 0.048f,-0.1f);
            bgRenderer.sprite = numberBgSprite;
        }
        else if (!_usesSoftCoin && !_usesHardCoin)
        {
            // This branch and the soft-coin one set no layout, so they keep whatever SetFontInit
            // or SetFontUseCoin applied last.
            label.text = "+";
            label.fontSize = 9f;
            label.transform.localPosition = new Vector3(0.015f,-0.07f + 0.108f,-0.1f);
            bgRenderer.sprite = purchaseBgSprite;
        }
        else if (_usesSoftCoin && !_usesHardCoin)
        {
            label.text = string.Empty;
            bgRenderer.sprite = softCoinBgSprite;
        }
        
        
        else if (!_usesSoftCoin && _usesHardCoin)
        {
            
            // Fetched lazily here because the badge has no Awake; only the hard-coin branch needs
            // it.
            if (dataManager == null)
            {
                dataManager = DataManager.Instance;
            }
            
            QuickItem quickItem = dataManager.GetQuickItem(boosterType);
            InGameItem inGameItem = quickItem.inGameItem;
            InGameItemSettings settings = inGameItem.settings;
            

            // Shows the discounted cost while a discount is active, otherwise the original cost;
            // values of 10 or more get a different number of leading spaces than single digits.
            if (quickItem.isOnDiscount)
            {

                if (quickItem.settings.cost >=10  )
                {
                    label.text ="         " + quickItem.settings.cost;
                }
                else
                {
                    label.text ="      " + quickItem.settings.cost;
                }
            }
            else
            {
                if (quickItem.settings.costOriginal >=10  )
                {
                    label.text ="       " + quickItem.settings.costOriginal;
                }
                else
                {
                    label.text ="      " + quickItem.settings.costOriginal;
                }

            }
            SetFontUseCoin();
            
            bgRenderer.sprite = hardCoinBgSprite;
        }
        else
        {
            Debug.LogError("软硬货币不能同时使用");
        }
    }
    
    private void SetFontInit()
    {
               
               transform.localPosition = new Vector3(0.31f, transform.localPosition.y, transform.localPosition.z);
        
               label.fontSize = 9;
               label.alignment = TMPro.TextAlignmentOptions.Center;
        
               label.transform.localPosition = new Vector3(label.transform.localPosition.x,0 ,label.transform.localPosition.z);
               label.fontMaterial = white;
               label.transform.localPosition = new Vector3(0.015f,0.038f,-0.1f);
               transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
    }
    
    
    private void SetFontUseCoin()
    {
        transform.localPosition = new Vector3(0.11f, transform.localPosition.y, transform.localPosition.z);
        
        label.fontSize = 6;
        label.alignment = TMPro.TextAlignmentOptions.Midline;
        label.fontMaterial = blackBorder;
        label.transform.localPosition = new Vector3(0.15f ,0f,-0.1f);
        transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
    }
    

    private void UpdateNumber()
    {
        SetNumber(_number);
    }


    public void Hide()
    {
        gameObject.SetActive(false);
    }


    public void Reset()
    {
        // Both flags are cleared before SetNumber(0), so the badge ends in the '+' purchase state.
        UseSoftCoin(false);
        UseHardCoin(false);
        SetNumber(0);
    }
}
