using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the popups' prefabs hold beyond the generic links: the list items and views their contents
/// instantiate, buttons named as the handlers dispatch on them, the shop's tabs and pages, and the art
/// libraries holding a sprite under each name of the game data.
/// </summary>
public static partial class Scenes
{
	static bool popupLinks;

	static void PopupLinks()
	{
		// The KTPlay prefab KTManager instantiates from Resources.
		GameObject kt = Resources.Load<GameObject>(KTManager.PREFAB_PATH);
		if (kt.GetComponent<KTManager>() == null)
		{
			kt.AddComponent<KTManager>();
		}
		if (popupLinks)
		{
			return;
		}
		popupLinks = true;
		foreach (string entry in ("CNCoinBuyPopupItemAndroid.purchaseButtonCarrires=Purchase Button Carrires,"
			+ "CNCoinBuyPopupItemAndroid.purchaseButtonChannel=Purchase Button Channel,CNShopPropPopupContent.addBtn=Add,"
			+ "CNShopPropPopupContent.minusBtn=Minus,CNEnergyBuyBigPopupContentAndroid.refillButton=EnergyPurchase"
			+ ",EnergyBuyPopupContent.rewardedVideoButton=PlayRewardedVideo,"
			+ "CNEnergyBuyPackage.buttonPackSmall=button_free,CNEnergyBuyPackage.buttonPackMid=button_pack1,"
			+ "CNEnergyBuyPackage.buttonPackLarge=button_pack2,CDKeyRewardContent.btnOK=Ok,CNBoosterBuyPopupContent.oneMsgPurchaseButton=Msg Purchase,"
			+ "CNBoosterBuyPopupContent.msgPurchaseButton=Msg Purchase,CNBoosterBuyPopupContent.quickPurchaseButton=Quick Purchase").Split(','))
		{
			string[] pair = entry.Split('=');
			buttonNames[pair[0]] = pair[1];
		}
		counts["CNShopPackageIconLabel.packageLabelsList"] = 5;
		counts["CNShopPackagePopupContent.spriteList"] = 6;
		counts["CNEnergyBuyPackage.bottomTags"] = 3;
		counts["CDKeyRewardContent.spriteList"] = 7;

		// A popup's dimmed background covers the screen and takes the touches meant for what lies under it.
		Setup<Popup>(popup =>
		{
			popup.background = Make("Background", popup.transform, new Vector3(0f, 0f, 0.5f));
			popup.background.AddComponent<BoxCollider2D>();
		});
		Setup<DashboardCell>(cell =>
		{
			cell.button = Add<Button>(Make(cell.cellName + " Plus", cell.transform));
			Send(cell.button, "Plus", cell.gameObject);
			cell.button.name = cell.cellName + " Plus";
		});
		Setup<LevelModeButton>(tab => Add<TabName>(tab.gameObject));
		// The map's shop, starter-pack and video buttons are the objects of the scripts handling them (they
		// place themselves at the left); home and settings sit at the bottom left, the coin pack at the right.
		Setup<MapMenu>(menu =>
		{
			string[] names = { "Home", "Settings", "CoinStarterPack" };
			Button[] buttons = new Button[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				buttons[i] = Add<Button>(Make(names[i], menu.transform, new Vector3(i < 2 ? -2.2f : 2.2f, -4.4f + (i == 1 ? 1f : 0f), -1f)));
				Send(buttons[i], names[i], menu.gameObject);
			}
			menu.btnHome = buttons[0];
			menu.btnSettings = buttons[1];
			menu.btnStarterPack = buttons[2];
			menu.cnShopButton = Add<CNShopButton>(Make("Shop", menu.transform));
			menu.btnShop = Add<Button>(menu.cnShopButton.gameObject);
			Send(menu.btnShop, "Shop", menu.cnShopButton.gameObject);
			menu.cnStarterPackButton = Add<CNStarterPackButton>(Make("StarterPack", menu.transform));
			Send(Add<Button>(menu.cnStarterPackButton.gameObject), "StarterPack", menu.cnStarterPackButton.gameObject);
			menu.cnButtonAdVideo = Add<CNButtonAdVideo>(Make("AdVideo", menu.transform));
			menu.btnAdVideo = menu.cnButtonAdVideo.btnVideo = Add<Button>(menu.cnButtonAdVideo.gameObject);
			Send(menu.btnAdVideo, "AdVideo", menu.cnButtonAdVideo.gameObject);
		});
		Setup<CNShopContent>(Shop);
		Setup<CNShopSubContentCoin>(page =>
		{
			page.listItemPrefab = Prefab<CNCoinBuyPopupItem>("Coin Item").gameObject;
			page.listItemPrefabAndroid = Prefab<CNCoinBuyPopupItemAndroid>("Coin Item Android").gameObject;
		});
		Setup<CNHardCoinBuyContent>(content => content.listItemPrefabAndroid = Prefab<CNCoinBuyPopupItemAndroid>("Coin Item Android").gameObject);
		Setup<SoftCoinBuyPopupContent>(content => content.listItemPrefab = Prefab<CoinBuyPopupItem>("Soft Coin Item").gameObject);
		Setup<CNShopSubContentProp>(page => page.propListItemPrefab = Prefab<CNPropBuyPopupItem>("Prop Item").gameObject);
		// The three packs side by side, so that a tap finds each.
		Setup<CNShopSubContentPackage>(page =>
		{
			page.packageTime1 = page.packageTime2 = page.packageTime3 = Prefab<CNPackageBuyPopupItem>("Package Item").gameObject;
			page.placeholderTime = Make("placeholderTime", page.transform, new Vector3(-1.5f, 0f, 0f)).transform;
			page.placeholderNoble = Make("placeholderNoble", page.transform, new Vector3(1.5f, 0f, 0f)).transform;
		});
		// A shop item's tile is its button, so the item's name (given by the page) is what a tap finds.
		Setup<CNPropBuyPopupItem>(item => item.standartButton = Add<StandardButton>(item.gameObject));
		Setup<CNPackageBuyPopupItem>(item =>
		{
			item.button = Add<StandardButton>(item.gameObject);
			item.priceView = Prefab<CNShopPackagePrice>("Package Price", price => Add<TMPro.TextMeshPro>(price.gameObject)).gameObject;
			item.bestView = Prefab<TMPro.TextMeshPro>("Package Best").gameObject;
			item.nameView = Prefab<TMPro.TextMeshPro>("Package Name").gameObject;
			item.iconView = item.iconViewTime2 = item.iconViewTime3 = Prefab<CNShopPackageIconLabel>("Package Icons").gameObject;
		});
		Setup<CDKeyRewardContent>(content => content.iconCDkeyRewardPrefab = Prefab<IconCDkeyReward>("CD Key Reward Icon").gameObject);
		Setup<CNShopSpriteLib>(lib =>
		{
			DataManager data = DataManager.Instance;
			lib.propSpritesList = Sprites(CNShopDataManager.Instance.propData.ConvertAll(prop => prop.propName));
			lib.coinSpritesList = Sprites(new List<string>(Array.ConvertAll(data.hardCoinBuySettings, coin => coin.sprite)) { "Pack2" });
			lib.giftPackSpritesList = Sprites(new List<string>(Array.ConvertAll(data.giftPackSettings, pack => pack.name)));
		});
		// Sound and music switch on and off; language and quality step through their choices.
		Setup<SettingsPopupContent>(settings =>
		{
			settings.buttonSound = Circle(settings, 0, "Sound", CircleButton.CircleButtonType.Switch);
			settings.buttonMusic = Circle(settings, 1, "Music", CircleButton.CircleButtonType.Switch);
			settings.buttonLangugage = Circle(settings, 2, "Language", CircleButton.CircleButtonType.Changer, "en", "zh-CN", "zh-TW");
			settings.buttonQuality = Circle(settings, 3, "Quality", CircleButton.CircleButtonType.Changer, Enum.GetNames(typeof(QualityManager.QualityPreset)));
			// No Facebook sign-in in this edition: the button is off, as nothing sets it up.
			settings.buttonFacebook = Add<FacebookButton>(Make("Facebook", settings.transform));
			settings.buttonFacebook.gameObject.SetActive(false);
		});
		// The payment buttons sit in the groups the contents show and hide.
		Setup<EnergyBuyPopupContent>(content =>
		{
			Add<Animator>(content.gameObject);
			content.refillButton = (PurchaseButton)ButtonIn(content, typeof(PurchaseButton), "EnergyPurchase", Group(content, "originButtonComponent", content.transform));
			PayButtons(content, Group(content, "androidChannelButtonComponent", content.transform), "Carriers Button", "Channel Button");
		});
		Setup<CNEnergyBuyBigPopupContentAndroid>(content =>
		{
			Add<Animator>(content.gameObject);
			PayButtons(content, Group(content, "cashInterFace", content.transform), "MsgPurchaseButton", "QuickPurchaseButton");
			CNEnergyBuyPackage packs = Add<CNEnergyBuyPackage>(Make("Energy Packs", content.transform, new Vector3(0f, -2.5f, 0f)));
			Link(packs, 1);
			built.Remove(packs);
			content.energyFreeButton = packs.buttonPackSmall;
			content.energySmallButton = packs.buttonPackMid;
			content.energyBigButton = packs.buttonPackLarge;
		});
		Setup<CNShopPackagePopupContent>(PurchaseComponents);
		Setup<CNBoosterBuyPopupContent>(PurchaseComponents);
	}

	/// <summary>
	/// The hard coin, iOS and Android payment groups of a purchase component, each holding its buttons.
	/// </summary>
	static void PurchaseComponents(Component content)
	{
		GameObject purchase = Group(content, "PurchaseComponent", content.transform);
		content.GetType().GetField("hardCoinPurchaseButton").SetValue(content, ButtonIn(content, typeof(StandardButton), "Hard Coin Purchase Button",
			Group(content, "HardCoinPurchaseComponent", purchase.transform)));
		GameObject money = Group(content, "RMBPurchaseComponent", purchase.transform);
		content.GetType().GetField("iOSPurchaseButton").SetValue(content, ButtonIn(content, typeof(StandardButton), "iOS Purchase Button",
			Group(content, "iOSPurchaseComponent", money.transform)));
		PayButtons(content, Group(content, "androidPurchaseComponent", money.transform), "Carriers Button", "Channel Button");
	}

	/// <summary>
	/// Runs after the setups already given for the type.
	/// </summary>
	static void Setup<T>(Action<T> setup) where T : Component
	{
		Action<Component> before;
		setups.TryGetValue(typeof(T), out before);
		setups[typeof(T)] = c =>
		{
			before?.Invoke(c);
			setup((T)c);
		};
	}

	/// <summary>
	/// A tab button and a page per shop section; a page starts when its tab's name is its content name.
	/// </summary>
	static void Shop(CNShopContent shop)
	{
		string[] names = { "Package", "Prop", "Coin" };
		Type[] pages = { typeof(CNShopSubContentPackage), typeof(CNShopSubContentProp), typeof(CNShopSubContentCoin) };
		shop.tabs = new StandardButton[names.Length];
		shop.contents = new CNShopSubContent[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			shop.tabs[i] = Add<StandardButton>(Make(names[i], shop.transform, new Vector3(-1.6f + 1.6f * i, 3.2f, -0.1f)));
			Send(shop.tabs[i], names[i], shop.gameObject);
			Add<CNShopSubTab>(shop.tabs[i].gameObject);
			shop.contents[i] = (CNShopSubContent)Add(Make(names[i] + " Page", shop.transform), pages[i]);
			shop.contents[i].contentName = names[i];
		}
	}

	/// <summary>
	/// The carrier, channel and combined payment groups, each holding its buttons.
	/// </summary>
	static void PayButtons(Component content, GameObject parent, string carriers, string channel)
	{
		string[] groups = { "componentCarriers", "componentChannel", "componentCarriersAndChannel" };
		for (int i = 0; i < groups.Length; i++)
		{
			GameObject group = Group(content, groups[i], parent.transform);
			for (int b = 0; b < 2; b++)
			{
				if (i == 2 || i == b)
				{
					ButtonIn(content, typeof(StandardButton), b == 0 ? carriers : channel, group).transform.localPosition += new Vector3(i == 2 ? 1.2f * b - 0.6f : 0f, 0f, 0f);
				}
			}
		}
	}

	/// <summary>
	/// An object of the content, set to its field of that name.
	/// </summary>
	static GameObject Group(Component content, string field, Transform parent)
	{
		GameObject group = Make(field, parent);
		content.GetType().GetField(field).SetValue(content, group);
		return group;
	}

	static Button ButtonIn(Component content, Type type, string name, GameObject parent)
	{
		var button = (Button)Add(Make(name, parent.transform, new Vector3(0f, -1.6f, -0.1f)), type);
		Send(button, name, content.gameObject);
		return button;
	}

	/// <summary>
	/// In a column in the middle, clear of the linked buttons at the sides.
	/// </summary>
	static CircleButton Circle(Component owner, int index, string name, CircleButton.CircleButtonType type, params string[] items)
	{
		CircleButton button = Add<CircleButton>(Make(name, owner.transform, new Vector3(0f, 3.2f - 1.1f * index, -0.1f)));
		Send(button, name, owner.gameObject);
		button.type = type;
		button.items = new List<CircleButton.CircleButtonItem>(Array.ConvertAll(items, item => new CircleButton.CircleButtonItem(item, blank)));
		return button;
	}

	static List<ShopSpriteVO> Sprites(List<string> names)
	{
		return names.ConvertAll(name => new ShopSpriteVO { name = name, sprite = blank });
	}

	/// <summary>
	/// What tells a level-mode tab apart on the screen (its art): its button is named after its mode.
	/// </summary>
	class TabName : MonoBehaviour
	{
		void Start()
		{
			LevelModeButton tab = GetComponent<LevelModeButton>();
			tab.button.name = tab.levelMode.ToString();
		}
	}
}
