using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds each scene when the game loads it, as its scene file would hold it: a method per scene sets
/// the root objects, prefabs and what the code finds by name; SceneLinks.cs fills the other links.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The first scene (build index 0); the code never loads it by name.
	/// </summary>
	public const string First = "Splash";

	/// <summary>
	/// Button names that differ from their field's name ("Type.field"), as the handlers dispatch on them.
	/// </summary>
	static readonly Dictionary<string, string> buttonNames = new Dictionary<string, string>
	{
		{ "MapMenu.btnStarterPack", "CoinStarterPack" },
		{ "MapMenu.btnSNS", "FriendInvite" },
		{ "MapMenu.btnGMG", "MoreGame" },
		{ "SettingsPopupContent.buttonLangugage", "Language" },
		{ "SettingsPopupContent.buttonBatterySaveMode", "BatterySave" },
		{ "CNLevelStartPopupContent.btnPlay", "PlayCostEnergy" },
		{ "DashboardCell.button", "Plus" },
		{ "CNPausePopupContent.btnEndGame", "End Game" },
		{ "CNSaveMeContent.rewardVideoButton", "PlayRewardedVideo" },
		{ "BossBoosterHelperPopupContent.buttonBooster_1", "BoosterPurchase1" },
		{ "BossBoosterHelperPopupContent.buttonBooster_2", "BoosterPurchase2" },
		{ "BossBoosterPopupContent.boosterButton1", "BoosterPurchase0" },
		{ "BossBoosterPopupContent.boosterButton2", "BoosterPurchase1" },
		{ "BossBoosterPopupContent.boosterButton3", "BoosterPurchase2" },
	};

	/// <summary>
	/// Sizes of the linked arrays and lists that the code indexes ("Type.field").
	/// </summary>
	static readonly Dictionary<string, int> counts = new Dictionary<string, int>
	{
		{ "CNLevelStartPopupContent.stars", 3 },
		{ "CNLevelStartPopupContent.starContainers", 3 },
		{ "Tip.tipSprite", 6 },
		{ "CNLevelCompletePopupContent.stars", 3 },
		{ "CNLevelCompletePopupContent.starBgs", 3 },
		{ "CNLevelCompletePopupContent.starParticles", 3 },
		{ "CNLevelCompletePopupContent.soundStars", 3 },
	};

	/// <summary>
	/// What scripts find through components: the prefabs they instantiate, what they get from objects.
	/// </summary>
	static readonly Dictionary<Type, Action<Component>> setups = new Dictionary<Type, Action<Component>>
	{
		{ typeof(TutorialHand), c => Add<Animator>(c.gameObject) },
		{ typeof(LoaderAnimation), c => Add<Animator>(c.gameObject) },
		{ typeof(ObstacleShape), c => ((ObstacleShape)c).meshSettings = new MeshCreatorSettings { baseHeight = 0.1f, bevelHeight = 0.05f, upperHeight = 0.1f, upperInset = 0f, cornerBevel = 0.02f } },
		{ typeof(UnityEngine.UI.InputField), c => ((UnityEngine.UI.InputField)c).placeholder = Add<UnityEngine.UI.Text>(Make("Placeholder", c.transform)) },
		{ typeof(CNMiscSpriteLib), c => ((CNMiscSpriteLib)c).mainMenuSpritesList = new List<MiscSpriteVO>(
			Array.ConvertAll("Logo CN,Logo CN TW,Logo EN".Split(','), name => new MiscSpriteVO { name = name, sprite = blank })) },
		{ typeof(Tip), c => ((Tip)c).labelModle = Add<TMPro.TextMeshPro>(Make("labelModle", c.transform)).gameObject },
		{ typeof(TargetPercentShowcase), c =>
			{
				var bar = (TargetPercentShowcase)c;
				bar.targetBar = Add<MeshFilter>(Make("targetBar", c.transform)).gameObject;
				bar.glowBar = Add<MeshFilter>(Make("glowBar", c.transform)).gameObject;
			}
		},
		{ typeof(TutorialMapFirstLevel), c =>
			{
				var tutorial = (TutorialMapFirstLevel)c;
				tutorial.handPrefab = Prefab<TutorialHand>("Tutorial Hand").gameObject;
				tutorial.maskPrefab = Prefab<TutorialMask>("Tutorial Mask").gameObject;
				tutorial.lablePrefab = Prefab<CNTutorialLable>("Tutorial Label").gameObject;
			}
		},
		{ typeof(TutorialMapNinjaMode), c =>
			{
				var tutorial = (TutorialMapNinjaMode)c;
				tutorial.handPrefab = Prefab<TutorialHand>("Tutorial Hand").gameObject;
				tutorial.maskPrefab = Prefab<TutorialMask>("Tutorial Mask").gameObject;
			}
		},
		{ typeof(CNLevelStartPopupContent), c =>
			{
				var levelStart = (CNLevelStartPopupContent)c;
				levelStart.reqItemPrefab = Prefab<LevelStartReqItem>("Level Start Req Item").gameObject;
				levelStart.reqTextPrefab = Prefab<TMPro.TextMeshPro>("Level Start Req Text").gameObject;
				levelStart.boosterBtnPrefab = Prefab<PreBoosterButton>("Pre Booster Button", b => b.preSprites = new List<PreBoosterSpriteItem>(
					Array.ConvertAll((PreBoosterType[])Enum.GetValues(typeof(PreBoosterType)), type => new PreBoosterSpriteItem { type = type, sprite = blank }))).gameObject;
				levelStart.boosterBtnBgPrefab = Prefab<SpriteRenderer>("Pre Booster Button Bg").gameObject;
				levelStart.tagPrefab = Prefab<Tip>("Pre Booster Tag").gameObject;
			}
		},
		// The showcase's shape starts inactive: its Init shows and inits it for ballistics levels only.
		{ typeof(LevelStartShowcase), c => (((LevelStartShowcase)c).shape = Add<BoundaryShape>(Make("shape", c.transform))).gameObject.SetActive(false) },
	};

	/// <summary>
	/// Popup names and their content scripts (PopupManager creates them by name).
	/// </summary>
	const string PopupContents = "Hard Coin Buy=CNHardCoinBuyContent,Soft Coin Buy=SoftCoinBuyPopupContent,"
		+ "Booster Buy=CNBoosterBuyPopupContent,Booster Unlock=BoosterUnlockPopupContent,Video Ad Reward=CNVideoAdRewardContent,"
		+ "Energy Buy=EnergyBuyPopupContent,Energy Buy Big Android=CNEnergyBuyBigPopupContentAndroid,Extra Slash Buy=ExtraSlashBuyContent,"
		+ "Item Buy Info=ItemBuyInfoPopupContent,Level Start=CNLevelStartPopupContent,Level Boss=BossBoosterPopupContent,"
		+ "Boss Booster Helper=BossBoosterHelperPopupContent,Pause=CNPausePopupContent,Quit Level=CNQuitLevelPopupContent,"
		+ "Level Complete=CNLevelCompletePopupContent,Save Me=CNSaveMeContent,Shop=CNShopContent,Level Failed=CNLevelFailedPopupContent,"
		+ "Shop Gift Pack=CNShopPackagePopupContent,Prop Buy=CNShopPropPopupContent,Level Mode Req=LevelModeReqContent,"
		+ "Level Mode Unlocked=LevelModeUnlockedContent,Error=CNErrorPopupContent,Messages=MessagesContent,Roadblock=CNRoadblockContent,"
		+ "Coin Starter Pack=CoinStarterPackContent,Settings=SettingsPopupContent,App Update=AppUpdatePopupContent,"
		+ "Text Info=TextInfoPopupContent,User Data Save Failed=UserDataSaveFailedPopupContent,Level Reward=LevelRewardContent,"
		+ "About=CNAboutContent,Help=CNHelpContent,Contact Us=CNContactUsContent,CN CDKey Reward=CDKeyRewardContent,"
		+ "CN Mixture Purchase Popup Content=CNMixturePurchasePopupContent,WeiXin Notice=CNAndroidWeiXinNoticeContent";

	/// <summary>
	/// The player's start: the scenes the code loads are built here; the first one is built now.
	/// </summary>
	public static void Start(string firstScene = First)
	{
		roots.Clear();
		built.Clear();
		Host.SceneLoader = Build;
		Build(firstScene);
	}

	public static void Build(string sceneName)
	{
		switch (sceneName)
		{
			case First: Splash(); break;
			case "Loader": Loader(); break;
			case "Menu": Menu(); break;
			case "Game": Game(); break;
			case "LevelEditor": LevelEditorScene(); break;
			case "SDKDemoMain": Root<SDKDemoMain>("SDK Demo"); break;
			case "Yodo1Test": Root<Yodo1Test>("Yodo1 Test"); break;
			default: Debug.LogError("No such scene: " + sceneName); return;
		}
		Activate();
	}

	/// <summary>
	/// The session's managers, kept across loads (MainTimer first: the data's timers need it), and
	/// SplashLoader, which checks the game data and loads the menu.
	/// </summary>
	static void Splash()
	{
		MainCamera();
		Root<MainTimer>("Main", typeof(GameAPI), typeof(MainController), typeof(DownloadManager), typeof(NewsManager));
		Root<MusicManager>("Music Manager", typeof(AudioSource));
		Root<SplashLoader>("Splash Loader");
	}

	static void Loader()
	{
		MainCamera();
		Root<Loader>("Loader");
	}

	/// <summary>
	/// Main menu (a prefab), map, dashboard and popups; MenuController last, as its Awake needs the rest.
	/// </summary>
	static void Menu()
	{
		MainCamera();
		Root<SoundManager>("Sound Manager", typeof(AudioSource));
		AssetManager assets = Root<AssetManager>("Asset Manager");
		Popups();
		Dashboard dashboard = Root<Dashboard>("Dashboard");
		dashboard.energyCell = Cell(dashboard, "Energy", -1.9f);
		dashboard.softCoinCell = Cell(dashboard, "Soft Coin", 0f);
		dashboard.hardCoinCell = Cell(dashboard, "Hard Coin", 1.9f);
		MapMenu mapMenu = Root<MapMenu>("Map Menu");
		MenuController menu = Root<MenuController>("Menu Controller");

		FieldInfo mainMenu = typeof(MenuController).GetField("mainMenu", BindingFlags.Instance | BindingFlags.NonPublic);
		menu.mainMenuPrefab = Prefab("Main Menu", mainMenu.FieldType).gameObject;

		mapMenu.mainMap = Add<Map>(Make("Map", mapMenu.transform));
		BuildMap(mapMenu.mainMap);
		mapMenu.levelModeButtonCtrl = Add<LevelModeButtonController>(Make("Level Mode Buttons", mapMenu.transform));
		mapMenu.levelModeButtonCtrl.levelModeButtonPrefab = Prefab<LevelModeButton>("Level Mode Button").gameObject;

		Assets(assets, "gameObjects", new[]
		{
			Asset("Map End Cloud", Prefab<SpriteRenderer>("Map End Cloud")),
			Asset("Map Point Unlock", Prefab<SpriteRenderer>("Map Point Unlock")),
			Asset("Map Point Current", Prefab<SpriteRenderer>("Map Point Current")),
			Asset("Level Mode Unlock Anim", Prefab<SpriteRenderer>("Level Mode Unlock Anim")),
			Asset("Collected Energy Use", Prefab<CollectedEnergyUse>("Collected Energy Use")),
			Asset("Tutorial First Level", Prefab<TutorialMapFirstLevel>("Tutorial First Level")),
			Asset("Tutorial Ninja Mode", Prefab<TutorialMapNinjaMode>("Tutorial Ninja Mode")),
			Asset("Iron Edge", Made("Iron Edge=IronEdge+ObstacleShape").transform),
		});
		Obstacles(assets);
		Materials(assets);
	}

	/// <summary>
	/// Background pieces in a scrolling container, a point per level of the data, the roadblocks.
	/// </summary>
	static void BuildMap(Map map)
	{
		map.mainContainer = Make("Main Container", map.transform).transform;
		map.pieceContainer = Make("Pieces", map.mainContainer).transform;
		map.pointContainer = Make("Points", map.mainContainer).transform;
		map.roadblockContainer = Make("Roadblocks", map.mainContainer).transform;

		int levels = DataManager.Instance.GetTotalLevelCount(Level.mainLevelSetName);
		map.points = new List<MapPoint>();
		for (int level = 1; level <= levels; level++)
		{
			MapPoint point = Add<MapPoint>(Make("Point", map.pointContainer, PointPosition(level)));
			point.SetLevel(level);
			map.points.Add(point);
		}
		map.roadblocks = new List<MapRoadblock>();
		foreach (KeyValuePair<string, int> unlock in Roadblock.unlockLevels)
		{
			MapRoadblock roadblock = Add<MapRoadblock>(Make("Roadblock", map.roadblockContainer, PointPosition(unlock.Value + 0.5f)));
			roadblock.roadblockId = unlock.Key;
			Send(roadblock, "Roadblock " + unlock.Key, map.gameObject, "OnRoadblockButtonUp");
			map.roadblocks.Add(roadblock);
		}

		map.piecePrefab = Prefab<MapPiece>("Map Piece").gameObject;
		GameObject pieceArt = Prefab<SpriteRenderer>("Map Piece Art").gameObject;
		map.mapPieceItems = new List<MapPieceItem>();
		for (int i = 0; i * map.pieceHeight < PointPosition(levels).y + map.pieceHeight; i++)
		{
			map.mapPieceItems.Add(new MapPieceItem(pieceArt, null));
		}
	}

	/// <summary>
	/// A dashboard cell; its cellName is what the dashboard's handler dispatches on.
	/// </summary>
	static DashboardCell Cell(Dashboard dashboard, string name, float x)
	{
		DashboardCell cell = Add<DashboardCell>(Make(name, dashboard.transform, new Vector3(x, 0f, 0f)));
		cell.cellName = name;
		return cell;
	}

	static Vector3 PointPosition(float level)
	{
		return new Vector3(level % 1 == 0 ? 1.3f * Mathf.Sin(level * 0.8f) : 0f, -3.5f + 1.3f * (level - 1), 0f);
	}

	/// <summary>
	/// The popup controller with one popup prefab per type and a content prefab per popup name.
	/// </summary>
	static PopupController Popups()
	{
		PopupLinks();
		PopupController controller = Root<PopupController>("Popup Controller");
		controller.smallPopupPrefab = PopupPrefab(PopupType.Small);
		controller.midPopupPrefab = PopupPrefab(PopupType.Medium);
		controller.bigPopupPrefab = PopupPrefab(PopupType.Big);
		controller.transparentPopupPrefab = PopupPrefab(PopupType.Transparent);
		controller.giftPackBottomPopupPrefab = Prefab<CNGiftPackBottomPopup>("Gift Pack Bottom Popup",
			pack => Send(Add<Button>(Make("Purchase", pack.transform, new Vector3(1.5f, 0f, -0.1f))), "Purchase", pack.gameObject)).gameObject;
		controller.popups = new List<PopupControllerItem>();
		foreach (string entry in PopupContents.Split(','))
		{
			string[] pair = entry.Split('=');
			Component content = Prefab(pair[0] + " Content", Type.GetType(pair[1], true));
			// The game helpers (their own title, Skip their way out) are transparent popups: no title area, no close button.
			PopupType type = content is GameHelperContent ? PopupType.Transparent : PopupType.Big;
			controller.popups.Add(new PopupControllerItem { name = pair[0], type = type, content = content.gameObject });
		}
		return controller;
	}

	static GameObject PopupPrefab(PopupType type)
	{
		return Prefab<Popup>(type + " Popup", popup =>
		{
			popup.type = type;
			popup.buttonClose = Add<Button>(Make("Close", popup.transform, new Vector3(2.2f, 3.5f, -0.1f)));
			Send(popup.buttonClose, "Close", popup.gameObject);
			// A transparent popup has no close button to show (Popup.ShowCloseButton leaves it alone).
			popup.buttonClose.gameObject.SetActive(type != PopupType.Transparent);
		}).gameObject;
	}

	static AssetManager.GameObjectAsset Asset(string name, Component prefab)
	{
		return new AssetManager.GameObjectAsset { name = name, obj = prefab.gameObject };
	}

	static void Assets<T>(AssetManager assets, string list, IEnumerable<T> items)
	{
		typeof(AssetManager).GetField(list, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(assets, new List<T>(items));
	}

	/// <summary>
	/// Blank art under the names the code asks for, and the materials the data's shape presets name.
	/// </summary>
	static void Materials(AssetManager assets)
	{
		var materials = new List<string> { "Shape Decal", "Shape Path", "Shape Path Cap", "SpriteDefault", "SpriteStencil" };
		foreach (ShapeSettingsData preset in DataManager.Instance.shapePresets)
		{
			foreach (string name in new[] { preset.materialName, preset.insideMaterialName, preset.menuMaterialName })
			{
				materials.Add(name);
				materials.Add(name + "-Low");
			}
		}
		Assets(assets, "materials", materials.ConvertAll(name => new AssetManager.MaterialAsset { name = name, obj = new Material { name = name } }));
		Assets(assets, "textures", new[] { new AssetManager.Texture2DAsset { name = "Shape Path Cap", obj = new Texture2D(4, 4) } });
		string sprites = "Soft Coin Icon,Hard Coin Icon,ButtonGreenBig,ButtonGreenSmall,Master Quit,Ninja Quit,Buddha Timer Icon,PowerSlash Timer Icon,Shield Counter Icon";
		Assets(assets, "sprites", Array.ConvertAll(sprites.Split(','), name => new AssetManager.SpriteAsset { name = name, obj = blank }));
	}

	static Camera MainCamera()
	{
		Camera camera = Root<Camera>("Main Camera");
		camera.gameObject.tag = "MainCamera";
		camera.orthographic = true;
		// A map piece (10.24 high) fills the screen's height.
		camera.orthographicSize = 5.12f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		return camera;
	}
}
