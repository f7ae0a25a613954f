/*
 * Shows the rewards from the data manager's CD-key reward list as icons laid out in rows of three,
 * then credits those rewards to the player. Init reads the list and lays out one prefab instance
 * per reward at slot coordinates taken from rect. Each icon gets a sprite chosen by reward name
 * and an amount label. Init then calls GetCDKeyReward once, which adds booster rewards to in-game
 * item counts and HardCoin or SoftCoin rewards to the coin totals. The OK button closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class CDKeyRewardContent : PopupContent {

    private DataManager dataManager;

    // Contents
    public GameObject iconCDkeyRewardPrefab;

    public List<Sprite> spriteList;
    private List<CDKeyRewardSettings> rewardList = new List<CDKeyRewardSettings>();

    public void Init()
    {
        btnOK.text = LocalizationManager.GetTermTranslation("BUTTON/OK");
        
        dataManager = DataManager.Instance;
        rewardList = dataManager.GetCDKeyRewardSettings();
        if(rewardList != null)
        {
            for (int i = 0; i < rewardList.Count; i++)
            {
                print(rewardList[i].name);
            }
        }

        int listSize = rewardList.Count;
        float[] yArray = new float[2];
        float[] xArray = new float[3];
        float[] xPairArray = new float[2];
        
        //set position
        if (listSize <= 3)
        {
            // With three rewards or fewer only row 0 is used, placed midway between rect.y and
            // rect.height. Those two values are treated as the top and bottom coordinates, not as
            // a position and a size.
            yArray[0] = (rect.y + rect.height) / 2;
        }
        else
        {
            // Two rows: row 0 at rect.y and row 1 at rect.height. Index i goes to row i / 3, so
            // four to six rewards fill both rows.
            yArray[0] = rect.y;
            yArray[1] = rect.height;
        }
        // Rows use the centre, left and right slots; a last row of two uses two slots at a third
        // and two thirds of the width.
        xArray[0] = (rect.width + rect.x) / 2;
        // Slot 1 is the left edge rect.x and slot 2 is the right edge rect.width. Slot 0, the
        // centre, is the first one filled in each row.
        xArray[1] = rect.x;
        xArray[2] = rect.width;
        // Example: with five rewards, 5 % 3 == 2, so the last row holds two. With rect.x = -3 and
        // rect.width = 3 the width is 6, which puts the pair slots at -1 and 1.
        if ((listSize % 3) == 2)
        {
            xPairArray[0] = rect.x + (rect.width - rect.x) / 3;
            xPairArray[1] = rect.x + ((rect.width - rect.x) / 3) * 2;
        }
        for (int i = 0; i < listSize; i++)
        {
            GameObject obj = Instantiate(iconCDkeyRewardPrefab);
            obj.transform.parent = transform;
            // The pair slots are used only in the last row of a list whose size leaves a remainder
            // of two. Example with five rewards: i = 3 gives row 1 == 5 / 3, so it takes
            // xPairArray[0]; i = 4 takes xPairArray[1]. With four rewards, i = 3 takes the centre
            // slot xArray[0].
            float x = ((listSize % 3) == 2 && i / 3 == listSize / 3) ? xPairArray[i % 3] : xArray[i % 3];
            obj.transform.localPosition = new Vector3(x, yArray[i/3], 0);
            IconCDkeyReward content = obj.GetComponent<IconCDkeyReward>();
            // GetSprite turns the reward name into an index in spriteList, so the inspector order
            // of spriteList must match the indices listed there.
            content.icon.sprite = spriteList[GetSprite(rewardList[i].name)];
            content.lable.text = "x"+rewardList[i].amount;
        }
        GetCDKeyReward();
    }

    public StandardButton btnOK;
    public Rect rect;


    /// <summary>
    /// Maps reward names to spriteList indices; any unknown name falls back to index 0, the same
    /// index as Shield.
    /// </summary>
    private int GetSprite(string name)
    {
        switch (name)
        {
            case "Shield":
                return 0;

            case "Bomb":
                return 1;

            case "Thunderbolt":
                return 2;

            case "PowerSlash":
                return 3;

            case "DragonBreath":
                return 4;

            case "HardCoin":
                return 5;

            case "SoftCoin":
                return 6;

            default:
                return 0;
        }
    }

    private void On_ButtonUp(Button button) {
        // A null button is ignored; of all button names, only "Ok" has an effect.
        if (button == null) {
            return;
        }

        string buttonName = button.buttonName;
        switch (buttonName) {
            
          
            case "Ok": // Ok
                popup.Close(true, true);
                break;
        }
    }

    private void GetCDKeyReward()
    {
        for (int i = 0; i < rewardList.Count; i++)
        {
            // A booster reward adds its amount to the item's current count. Any other reward is
            // matched by name, and names other than HardCoin and SoftCoin are displayed but not
            // credited here.
            if (rewardList[i].boosterType != BoosterType.None)
            {
                InGameItem item = dataManager.GetInGameItem(rewardList[i].boosterType);
                dataManager.ChangeInGameItemCount(item, item.count + rewardList[i].amount);
                
            }
            else
            {
                if (rewardList[i].name == "HardCoin")
                {
                    dataManager.hardCoin = dataManager.hardCoin + rewardList[i].amount;
                }
                else if(rewardList[i].name == "SoftCoin")
                {
                    dataManager.softCoin = dataManager.softCoin + rewardList[i].amount;
                }
            }              
        }
    }

    #region PopupContent implementation

    public override void OnEnterScreen() {
        base.OnEnterScreen();
        
    }

    public override void OnWillExitScreen() {
        base.OnWillExitScreen();
        
    }

    public override void OnExitScreen() {
        base.OnExitScreen();
    }

    #endregion
}
