/*
 * Creates popups by asking a shared PopupController for a popup by name, casting its content to
 * the expected content class, calling that class's Init with the caller's arguments, and returning
 * the popup. SetController must run first, because the factories dereference the stored
 * controller. That same call subscribes to EventManager visibility events, so the manager can
 * remember the popup that most recently became visible and report whether a given popup is on top.
 * Level-start popups may also get a randomly picked gift-pack bottom popup, chosen from unlock
 * state, start-pack purchases and which limit packs the shop reports as enabled.
 */
using System.Collections.Generic;
using Yodo1;

public static class PopupManager
{
    /// <summary>
    /// Popup that last raised OnPopupVisible; it is reset to null only when that same popup raises
    /// OnPopupInvisible.
    /// </summary>
    static Popup activedPopup;

    /// <summary>
    /// Popup controller instance assigned to this static instance.
    /// </summary>
    static PopupController popupController = null;

    /// <summary>
    /// Prepare manager for creating popups.
    /// </summary>
    public static void SetController(PopupController controller)
    {
        // Every factory below uses this field; until this runs it is null and any Create call
        // throws.
        popupController = controller;

        // These subscriptions keep activedPopup in step with popups as they appear and disappear.
        EventManager.OnPopupVisible   += OnPopupVisible;
        EventManager.OnPopupInvisible += OnPopupInvisible;
    }
    #region Popups
    public static Popup CreateHardCoinBuyPopup(string refererInfo, int neededCoin = 0)
    {
        // Pattern of the factories below: the as-cast yields null if the created content is of
        // another class, and the Init call would then throw a NullReferenceException. neededCoin
        // is 0 when the caller omits it.
        Popup popup = popupController.CreatePopup("Hard Coin Buy");
         (popup.content as CNHardCoinBuyContent).Init(refererInfo,neededCoin);
        return popup;
    }

    public static Popup CreateSoftCoinBuyPopup(string refererInfo, int neededCoun=0)
    {
        Popup popup = popupController.CreatePopup("Soft Coin Buy");
        (popup.content as SoftCoinBuyPopupContent).Init(refererInfo,neededCoun);

        return popup;
    }

    public static Popup CreateBoosterBuyPopup(BoosterType boosterType, bool isPreBooster, bool useSpecialCost = false, bool useCurrecy = false)
    {
        // Both trailing flags default to false, and all four values pass straight to the content's
        // Init.
        Popup popup = popupController.CreatePopup("Booster Buy");
        (popup.content as CNBoosterBuyPopupContent).Init(boosterType, isPreBooster,useSpecialCost, useCurrecy);

        return popup;
    }

    public static Popup CreateBoosterUnlockPopup(BoosterType boosterType)
    {
        Popup popup = popupController.CreatePopup("Booster Unlock");
        (popup.content as BoosterUnlockPopupContent).Init(boosterType);

        return popup;
    }

	public static Popup CreateVideoAdRewardPopup(int rewardNum)
	{
		Popup popup = popupController.CreatePopup("Video Ad Reward");
        (popup.content as CNVideoAdRewardContent).Init(rewardNum);

        return popup;
    }

    public static Popup CreateOutOfEnergyPopup(string refererInfo)
    {
        // Three overloads share the "Energy Buy" popup and differ only in which InitOutOfEnergy
        // overload they reach; this one passes just the referer text.
        Popup popup = popupController.CreatePopup("Energy Buy");
        (popup.content as EnergyBuyPopupContent).InitOutOfEnergy(refererInfo);

        return popup;
    }

    public static Popup CreateOutOfEnergyPopup(GameController gameController,string refererInfo)
    {
        // Passes a fixed false as the third argument, alongside the game controller.
        Popup popup = popupController.CreatePopup("Energy Buy");
        (popup.content as EnergyBuyPopupContent).InitOutOfEnergy(gameController,refererInfo, false);

        return popup;
    }
    public static Popup CreateOutOfEnergyPopup(Popup refererPopup,string refererInfo, GameController gameController)
    {
        // Also forwards the popup that led here, together with the referer text and controller.
        Popup popup = popupController.CreatePopup("Energy Buy");
        (popup.content as EnergyBuyPopupContent).InitOutOfEnergy(refererPopup,refererInfo, gameController);

        return popup;
    }

    public static Popup CreateEnergyBuyBigPopup(string refererInfo)
    {
        // Init always receives false as its second argument from this factory.
        Popup popup = popupController.CreatePopup("Energy Buy Big Android");
        (popup.content as CNEnergyBuyBigPopupContentAndroid).Init(refererInfo, false);
        return popup;
    }
    public static Popup CreateExtraSlashBuyPopup(GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Extra Slash Buy");
        (popup.content as ExtraSlashBuyContent).Init(gameController);

        return popup;
    }
	
    public static Popup CreateItemBuyInfoPopup()
    {
        // The only factory here that calls no content Init; the popup is returned as created.
        return popupController.CreatePopup("Item Buy Info");
    }

    public static Popup CreateLevelStartPopup(string levelSetName, LevelMode levelMode, int level, bool openByUser)
    {
        Popup popup = popupController.CreatePopup("Level Start");
        (popup.content as CNLevelStartPopupContent).Init(levelSetName, levelMode, level, openByUser);
        
		// Runs after Init and may attach a gift-pack bottom popup, so about half of level-start
		// popups carry one once energy is unlocked.
		AddGiftPackPushPopup(popup);

        return popup;
    }

    public static Popup CreateBossBoosterPopup(string levelSetName, int level, Popup levelStartPopup)
    {
        Popup popup = popupController.CreatePopup("Level Boss");
        (popup.content as BossBoosterPopupContent).Init(levelSetName, level, levelStartPopup);

        return popup;
    }

    public static Popup CreateBossBoosterHelperPopup(GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Boss Booster Helper");
        (popup.content as BossBoosterHelperPopupContent).Init(gameController);

        return popup;
    }

    public static Popup CreatePausePopup(int level, GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Pause");
        (popup.content as CNPausePopupContent).Init(level, gameController);

        return popup;
    }

    public static Popup CreateQuitLevelPopup(GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Quit Level");
        (popup.content as CNQuitLevelPopupContent).Init(gameController);

        return popup;
    }

    public static Popup CreateLevelCompletePopup(GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Level Complete");
        (popup.content as CNLevelCompletePopupContent).Init(gameController);

        // The extra step runs only when DataManager's isShowKT flag is set.
        if (DataManager.Instance.isShowKT)
        {
            AddLeaderboardPopup(popup, gameController.level);
        }
        return popup;
    }

    public static Popup CreateSaveMePopup(GameController gameController, SaveMe.SaveMeOfferReason offerReason)
    {
        Popup popup = popupController.CreatePopup("Save Me");
        (popup.content as CNSaveMeContent).Init(gameController, offerReason);

        return popup;
    }
    

    private static void AddLeaderboardPopup(Popup popup, int level)
    {

    }

    /// <summary>
    /// create and add bottom popup which is gift pack sale info
    /// </summary>
    private static void AddGiftPackPushPopup(Popup popup)
    {
		// Decides whether a level-start popup gets a gift-pack bottom popup, then which pack it
		// shows.
		DataManager dataManager = DataManager.Instance;

        // show gift pack popup only if energy gift unloked
        if(!dataManager.IsEnergyUnlocked)
        {
	        // Players without energy unlocked never get the bottom popup.
	        return;
        }

        // show gift pack popup randomly with 50% chance
        bool shown = false;
        float roll = 0;
        // Random.Range with float bounds can return any value from 0 to 100 inclusive. Only a roll
        // strictly between 0 and 50 shows the pack: 37.2 shows it, while 50.0 or 81.5 return
        // early.
        roll = UnityEngine.Random.Range(0, 100f);
	    if (roll > 0 && roll < 50)
	    {
		    shown = true;
	    }

        // if not shown return
        if(!shown)
        {
	        return;
        }

        // get pack type randomly
        PackName packName = GetBottomPushPackName();

        // add bottom popup to popup
        popup.AddBottomPopup(popupController.CreateGiftPackBottomPopup(packName));
    }

    /// <summary>
    /// Picks the pack for the bottom popup. StartPack wins whenever the start pack is active and
    /// has never been bought; otherwise a weighted roll decides.
    /// </summary>
    private static PackName GetBottomPushPackName()
    {
        // pack type that opened
        PackName packName = PackName.LimitPack1;

        float roll = 0;

        // The start pack takes no roll; once startPackBuyCount is above 0, the random branches
        // apply instead.
        if (CNUIShowHelper.isStartPackActive && DataManager.Instance.startPackBuyCount == 0)
        {
            packName = PackName.StartPack;
        }
        else
        {
            // Bands on the 0 to 100 roll: strictly between 0 and 70 gives a limit pack, 70 up to
            // below 90 gives SuperValuePack, and anything else, e.g. 93.4, gives LuxuryPack. That
            // is roughly 70, 20 and 10 percent.
            roll = UnityEngine.Random.Range(0, 100f);
            // let pass 70x do limitPack1,2,3 here
            if (roll > 0 && roll < 70)
            {
                packName = GetLimitGiftPackName();
            }
            // 70x ~ 90x, superValue pack
            else if (roll >= 70 && roll < 90)
            {
                packName = PackName.SuperValuePack;
            }
            // otherwise, Luxury pack
            else
            {
                packName = PackName.LuxuryPack;
            }
        }

        return packName;
    }

    /// <summary>
    /// Chooses uniformly among LimitPack1 to LimitPack3 that CNShopDataManager reports as enabled.
    /// If none is enabled, it logs an error and falls back to LimitPack1.
    /// </summary>
    private static PackName GetLimitGiftPackName()
    {
        PackName packName = PackName.LimitPack1;

        var allLimitPackNames = new List<PackName>
        {
            PackName.LimitPack1, PackName.LimitPack2, PackName.LimitPack3
        };

        var enableLimitPackNames = new List<PackName>();

        foreach (var name in allLimitPackNames)
        {
            if (CNShopDataManager.Instance.IsGiftPackEnable(name))
            {
	            enableLimitPackNames.Add(name);
	        }
        }

        if (enableLimitPackNames.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so with 2 enabled packs
            // the index is 0 or 1 and stays in range.
            var index = UnityEngine.Random.Range(0, enableLimitPackNames.Count);

            packName = enableLimitPackNames[index];
        }
        else
        {
            UnityEngine.Debug.LogError("There is no enable limit gift pack!!!");
        }
        return packName;
    }

    public static Popup CreateShop(string referInfo)
    {
        Popup popup = popupController.CreatePopup("Shop");

         (popup.content as CNShopContent).Init(referInfo);

        return popup;
    }


    public static Popup CreatLevelFailedPopup(GameController controller)
    {
        Popup popup = popupController.CreatePopup("Level Failed");
        (popup.content as CNLevelFailedPopupContent).Init(controller);

        return popup;
    }

    public static Popup CreateShopPackagePopup(SubContentPackageItemVO vo)
    {
        Popup popup = popupController.CreatePopup("Shop Gift Pack");
        (popup.content as CNShopPackagePopupContent).Init(vo);

        return popup;
    }

    public static Popup CreateShopPropPopup(SubContentPropItemVO itemVO)
    {
        Popup popup = popupController.CreatePopup("Prop Buy");
        (popup.content as CNShopPropPopupContent).Init(itemVO);

         return popup;
    }

    public static Popup CreateLevelModeRequiretments(string levelSetName,LevelMode levelMode)
    {
        Popup popup = popupController.CreatePopup("Level Mode Req");
        (popup.content as LevelModeReqContent).Init(levelSetName, levelMode);

        return popup;   
    }

    public static Popup CreateLevelModeUnlocked(MapMenu mapMenu, LevelMode levelMode)
    {
        Popup popup = popupController.CreatePopup("Level Mode Unlocked");
        (popup.content as LevelModeUnlockedContent).Init(mapMenu, levelMode);

        return popup;
    }

    public static Popup CreateError()
    {
        Popup popup = popupController.CreatePopup("Error");
        (popup.content as ErrorPopupContent).Init();

        return popup;
    }

    /// <summary>
    /// Uses the same "Error" popup name as CreateError but casts its content to
    /// CNErrorPopupContent, so it works only when that popup carries this content class.
    /// </summary>
    public static Popup CreateCNError()
    {
        Popup popup = popupController.CreatePopup("Error");
        (popup.content as CNErrorPopupContent).Init();

        return popup;
    }

    public static Popup CreateMessages()
    {
        Popup popup = popupController.CreatePopup("Messages");
        (popup.content as MessagesContent).Init();

        return popup;
    }

    public static Popup CreateRoadblock(string roadblockId, LevelMode levelMode)
    {
        Popup popup = popupController.CreatePopup("Roadblock");
        (popup.content as CNRoadblockContent).Init(roadblockId, levelMode);

        return popup;
    }

    public static Popup CreateCoinStarterPack()
    {
        Popup popup = popupController.CreatePopup("Coin Starter Pack");
        (popup.content as CoinStarterPackContent).Init();

        return popup;
    }

    public static Popup CreateSettings(string refererInfo)
    {
        // Reports the "CDKey_Popup_Show" custom event to Yodo1SDK each time the settings popup is
        // created, before the popup itself exists.
        Yodo1SDK.CustomEvent("CDKey_Popup_Show", null, null);

        Popup popup = popupController.CreatePopup("Settings");
        (popup.content as SettingsPopupContent).Init(refererInfo);

        return popup;
    }

    public static Popup CreateAppUpdate(bool isMajorUpdate)
    {
        Popup popup = popupController.CreatePopup("App Update");
        (popup.content as AppUpdatePopupContent).Init(isMajorUpdate);

        return popup;
    }

    /// <summary>
    /// Create text info popup which is a boilerplate which show ingame help.
    /// </summary>
    /// <param name="popupTitle">Title of popup</param>
    /// <param name="textTitle">Title of information</param>
    /// <param name="text">Information text</param>
    /// <param name="buttonText">Text of popup button</param>
    /// <param name="isCloseButtonVisible">Close button visibility.</param>
    /// <returns>Requested popup</returns>
    public static Popup CreateTextInfo(string popupTitle, string textTitle, string text, string buttonText, bool isCloseButtonVisible = true)
    {
        Popup popup = popupController.CreatePopup("Text Info");
        (popup.content as TextInfoPopupContent).Init(popupTitle, textTitle, text, buttonText, isCloseButtonVisible);

        return popup;
    }

    /// <summary>
    /// Ask user to save anyway if operation fails.
    /// </summary>
    public static Popup CreateUserDataSaveFailed()
    {
        Popup popup = popupController.CreatePopup("User Data Save Failed");
        (popup.content as UserDataSaveFailedPopupContent).Init();

        return popup;
    }

    public static Popup CreateLevelReward(RewardData rewardData)
    {
        Popup popup = popupController.CreatePopup("Level Reward");
        (popup.content as LevelRewardContent).Init(rewardData);

        return popup;
    }


    /// <summary>
    /// Show about content.
    /// </summary>
    public static Popup CreateAbout()
    {
        Popup popup = popupController.CreatePopup("About");
        (popup.content as CNAboutContent).Init();

        return popup;
    }

    /// <summary>
    /// Show help content.
    /// </summary>
    public static Popup CreateHelp()
    {
        Popup popup = popupController.CreatePopup("Help");
        (popup.content as CNHelpContent).Init();

        return popup;
    }

    /// <summary>
    /// Show contact us content.
    /// </summary>
    public static Popup CreateContactUs()
    {
        Popup popup = popupController.CreatePopup("Contact Us");
        (popup.content as CNContactUsContent).Init();

        return popup;
    }

    public static Popup CreateCDKeyReward()
    {
        Popup popup = popupController.CreatePopup("CN CDKey Reward");
        (popup.content as CDKeyRewardContent).Init();

        return popup;
    }

    public static Popup CreateCNMixturePurchasePopupContent(System.Action<PayType> callBack)
    {
        // Init receives the caller's payment callback; the close event is then wired to a static
        // handler, so closing the popup also raises a shop event.
        Popup popup = popupController.CreatePopup("CN Mixture Purchase Popup Content");
        (popup.content as CNMixturePurchasePopupContent).Init(callBack);

        (popup.content as CNMixturePurchasePopupContent).onCNMixturePurchasePopupClose += onCNMixturePurchasePopupClose;

        return popup;
    }

    /// <summary>
    /// Runs whenever any mixture-purchase popup created above closes, telling the shop through
    /// EventManager with the value true.
    /// </summary>
    static void onCNMixturePurchasePopupClose()
    {
        EventManager.ShopSubContentCoinChannelBuy(true);
    }

    public static Popup CreateWeiXinNotice()
    {
        Popup popup = popupController.CreatePopup("WeiXin Notice");
        (popup.content as CNAndroidWeiXinNoticeContent).Init();

        return popup;
    }
    #endregion

    #region Popup Visibility Management
    /// <summary>
    /// is given popup on top or not.
    /// </summary>
    public static bool isTopPopup(Popup pop)
    {
        // Plain reference comparison with the last popup that became visible; a popup shown
        // earlier and covered by a later one reports false.
        return pop == activedPopup;
    }

    static void OnPopupVisible(Popup pop)
    {
        activedPopup = pop;
    }

    static void OnPopupInvisible(Popup pop)
    {
        // This check stops an older popup's hide event from clearing the record of a newer visible
        // one. After the top popup hides, activedPopup stays null until another popup becomes
        // visible, even if older popups are still shown.
        if (activedPopup == pop)
        {
            activedPopup = null;
        }
    }
    #endregion
}
