using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The "Game" scene: the GUI camera and the shape's perspective camera, the board, the controllers
/// and bars GameController links (roots, so that they link to one another), and the prefabs of the
/// level's stars, obstacles, bonuses, bosses and effects in the AssetManager.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// What the game code gets from the AssetManager by name: "Name=Script+Component..." (UnityEngine
	/// types by their short name); blank art when no script is named.
	/// </summary>
	const string GameObjects = "Iron Edge=IronEdge+ObstacleShape,Electric Pod=ElectricPod,Level Complete Animation=LevelCompleteAnimation+Animator,"
		+ "Dragon Breath Wind=DragonBreathWind+ParticleSystem,Slash Count Warning=SlashCountWarning,Ice Block=PowerUpIceBlock+GameSoundPlayer+AudioSource,"
		+ "Star Explosion=StarExplosionHelper,Doom Star Explosion,Thunderbolt Anim,Obstacle Smoke=ObstacleSmoke+ParticleSystem,"
		+ "Obstalce Electricity=ObstacleElectricity+ParticleSystem+ParticleDestroyer,Shield Use Animation=PowerUpShieldUseAnimation,Obstacle Select Point=ObstacleSelectPoint,"
		+ "Shield Counter Info=ShieldCounterInfo,Power Slash Info=PowerSlashInfo,Bonus Reminder Hand=Animator,Bonus Select Animation,Bamboo Bonus Anim,"
		+ "Shape Regeneration Fx=ShapeRegeneraionFx+ParticleSystem";

	const string StarPrefabs = "Standard=Star,Fast=FastStar,Big=BigStar,Saw=SawStar,Bamboo=BambooStar";
	const string ObstaclePrefabs = "Iron=IronObstacle+ObstacleShape,FlatIron=FlatIronObstacle+ObstacleShape,Wood=WoodObstacle+ObstacleShape";
	const string BossPrefabs = "Smoke=BossSmoke,Iron=BossIron,General=BossGeneral+GameSoundPlayer+AudioSource";

	static void Game()
	{
		counts["LevelCompleteAnimation.flags"] = 3;
		counts["PowerUpShieldUseAnimation.pieces"] = 4;
		setups[typeof(BossAnimator)] = c => Add<Animator>(c.gameObject);
		setups[typeof(BossSmoke)] = c => ((BossSmoke)c).attackPrefab = SmokeAttack();
		setups[typeof(BossGeneral)] = c => ((BossGeneral)c).smokeAttackPrefab = SmokeAttack();
		setups[typeof(ShapeRegeneraionFx)] = c => Add<ParticleSystem>(Make("Sparks", c.transform));
		setups[typeof(TutorialWrongSlashAsset)] = c =>
		{
			var hint = (TutorialWrongSlashAsset)c;
			hint.labelContainer = Make("Labels", c.transform);
			(hint.label1 = Add<TMPro.TextMeshPro>(Make("label1", hint.labelContainer.transform))).text = "Wrong slash";
			(hint.label2 = Add<TMPro.TextMeshPro>(Make("label2", hint.labelContainer.transform, new Vector3(0f, -0.4f, 0f)))).text = "Not through the star";
		};
		setups[typeof(ElectricPod)] = c =>
		{
			((ElectricPod)c).electricityPrefab = Prefab<PodElectricity>("Pod Electricity").gameObject;
			GameObject model = Make("Model", c.transform);
			Add<MeshRenderer>(model).materials = new[] { new Material(), new Material() };
			SetHidden(c, typeof(ObjectOnShape), "_parts", new[] { model });
		};

		Camera gui = MainCamera();
		Camera shapeCamera = Root<Camera>("Shape Camera");
		shapeCamera.transform.position = new Vector3(0f, 0f, -12f);
		Root<GameSoundManager>("Game Sound Manager", typeof(AudioSource)).slashSounds = new AudioClip[6];
		AssetManager assets = Root<AssetManager>("Asset Manager");
		Popups();
		TutorialManager tutorial = Root<TutorialManager>("Tutorial Manager");
		tutorial.handPrefab = Prefab<TutorialHand>("Tutorial Hand").gameObject;
		tutorial.maskPrefab = Prefab<TutorialMask>("Tutorial Mask").gameObject;
		tutorial.lablePrefab = Prefab<CNTutorialLable>("Tutorial Label").gameObject;
		// The tutorial assets (TutorialAsset scripts) under the names the tutorial data gives them.
		tutorial.assetItems = Array.ConvertAll("NinjaMode,PowerSlash,SlashPoint,WrongSlash".Split(','), name => new TutorialManager.TutorialAssetItem
			{ name = name, prefab = Made("Tutorial " + name + "=Tutorial" + name + "Asset") });
		GameController game = Root<GameController>("Game Controller");
		game.perspectiveCamera = shapeCamera;
		game.orthographicCamera = gui;

		// The bars at the top of the screen, the board with its buttons at the bottom, clear of the shape.
		game.bambooBar = Bar<BambooBar>("Bamboo Bar");
		game.bambooBar.ribbonPrefab = Prefab<SpriteRenderer>("Ribbon").gameObject;
		game.bambooBar.ribbonGlowPrefab = Prefab<SpriteRenderer>("Ribbon Glow").gameObject;
		game.bossLifeBar = Bar<SliceBar>("Boss Life Bar");
		GameBoard board = Root<GameBoard>("Game Board");
		board.transform.position = new Vector3(0f, -4.6f, 0f);
		BoosterConfirmPopup confirm = Prefab<BoosterConfirmPopup>("Booster Confirm Popup", ConfirmPopup);
		board.confirmPopupPrefab = confirm.gameObject;
		// Its buttons, labelled in its Awake before their own, show no icon.
		foreach (StandardButton button in new[] { confirm.buttonOk, confirm.buttonCancel })
		{
			SetHidden(button, typeof(StandardButton), "_iconSprite", null);
		}
		board.pauseButton = Add<GameBoardButton>(Make("Pause", board.transform));
		Send(board.pauseButton, "Pause", board.gameObject);
		board.energyButton = Add<EnergyButton>(Make("Energy", board.transform));
		Add<Animator>(board.energyButton.gameObject);
		board.energyButton.energyBarPrefab = Prefab<BuildCircleMesh>("Energy Bar", b => b.GetComponent<MeshRenderer>().material = new Material()).gameObject;
		board.energyButton.energyLoseCountPrefab = Prefab<SpriteRenderer>("Energy Lose Count").gameObject;
		board.boosterButtons = new List<BoosterButton>();
		// Slots filled in order with the level's boosters (GameBoard.AddBoosterButton); they send the button itself.
		for (int i = 1; i <= 5; i++)
		{
			BoosterButton button = Add<BoosterButton>(Make("Booster " + i, board.transform));
			Send(button, "Booster " + i, board.gameObject, "OnBoosterButtonUp");
			button.downMethodName = "OnBoosterButtonDown";
			button.unlockAnimPrefab = Prefab<SpriteRenderer>("Booster Unlock Anim").gameObject;
			foreach (BoosterType any in Enum.GetValues(typeof(BoosterType)))
			{
				button.sprites.Add(new BoosterButtonSprite { boosterType = any, activeSprite = blank, passiveSprite = blank });
			}
			board.boosterButtons.Add(button);
			Add<BoosterName>(button.gameObject);
		}
		PowerUpController powerUps = Root<PowerUpController>("Power Up Controller");
		powerUps.timerPrefab = Prefab<PowerUpHudTimer>("Power Up Timer", t => Add<Animator>(t.gameObject)).gameObject;
		powerUps.counterPrefab = Prefab<PowerUpHudCounter>("Power Up Counter", t => Add<Animator>(t.gameObject)).gameObject;
		// The animation shown for each booster used.
		powerUps.powerupShowPrefab = Prefab<PowerUpShowController>("Power Up Show", show => SetHidden(show, typeof(PowerUpShowController), "prefabs",
			new List<BoosterType>(GameBoard.boosterDisplayOrder) { BoosterType.ExtraSlash, BoosterType.ExtraBamboo }.ConvertAll(type => new PowerUpShowItem(type, Prefab("Power Up Show " + type,
				type == BoosterType.Shield ? typeof(PowerUpShieldShowAnimation) : typeof(PowerUpShowAnimation)).gameObject, Vector3.zero, false, false)))).gameObject;
		Root<BoosterController>("Booster Controller");
		Root<BonusController>("Bonus Controller");
		SlashLineController lines = Root<SlashLineController>("Slash Lines");
		lines.normalSlashPrefab = Prefab<SlashRay>("Slash Normal").gameObject;
		lines.powerSlashPrefab = Prefab<SlashRay>("Slash Power").gameObject;
		lines.midBossPrefab = Prefab<SlashRay>("Slash Boss Mid").gameObject;
		lines.hiBossPrefab = Prefab<SlashRay>("Slash Boss Hi").gameObject;
		game.slashCounter = Add<SlashCounter>(Make("Slash Counter", game.transform, new Vector3(2.2f, 4.1f, 0f)));
		Add<Animator>(game.slashCounter.gameObject);
		game.slashCounter.glowPrefab = Prefab<SpriteRenderer>("Slash Glow").gameObject;

		Assets(assets, "gameObjects", Array.ConvertAll(GameObjects.Split(','), spec => Asset(spec.Split('=')[0], Made(spec).transform)));
		Assets(assets, "stars", Typed(StarPrefabs, (StarType t, GameObject go) => new AssetManager.StarAsset { type = t, obj = go }));
		Obstacles(assets);
		Assets(assets, "bosses", Typed(BossPrefabs, (BossType t, GameObject go) => new AssetManager.BossAsset { type = t, obj = go }));
		var bonuses = new List<AssetManager.BonusAsset>();
		foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
		{
			// The mass makes BonusController's throw (an impulse of 300-350 up) a pop of a few units that falls back.
			GameObject bonus = Prefab<Bonus>(type + " Bonus", b => { b.type = type; Add<Rigidbody>(b.gameObject).mass = 50f; Add<BoxCollider>(b.gameObject); }).gameObject;
			bonuses.Add(new AssetManager.BonusAsset { type = type, obj = bonus });
		}
		Assets(assets, "bonuses", bonuses);
		Materials(assets);
	}

	/// <summary>
	/// The popup's background, icon and buttons slide and show with its `popup` object.
	/// </summary>
	static void ConfirmPopup(BoosterConfirmPopup confirm)
	{
		confirm.popup = Make("Popup", confirm.transform);
		confirm.bg = Make("Bg", confirm.popup.transform);
		confirm.icon = Make("Icon", confirm.popup.transform).GetComponent<SpriteRenderer>();
		confirm.buttonCancel = Add<StandardButton>(Make("Cancel", confirm.popup.transform, new Vector3(-1.5f, 0f, -0.1f)));
		confirm.buttonOk = Add<StandardButton>(Make("Ok", confirm.popup.transform, new Vector3(1.5f, 0f, -0.1f)));
		Send(confirm.buttonCancel, "Cancel", confirm.gameObject);
		Send(confirm.buttonOk, "Ok", confirm.gameObject);
	}

	/// <summary>
	/// What tells a booster button apart on the screen (its icon): it is named after the booster it holds.
	/// </summary>
	class BoosterName : MonoBehaviour
	{
		void Update()
		{
			BoosterType type = GetComponent<BoosterButton>().boosterType;
			if (type != BoosterType.None)
			{
				name = "Booster " + type;
			}
		}
	}

	static T Bar<T>(string name) where T : SliceBar
	{
		T bar = Root<T>(name);
		bar.transform.position = new Vector3(0f, 4.6f, 0f);
		bar.bar = Make("Bar", bar.transform);
		Add<MeshFilter>(bar.bar);
		Add<MeshRenderer>(bar.bar);
		return bar;
	}

	/// <summary>
	/// A prefab from "Name=Script+Component...": what moves on the shape gets a speed, stars their model parts,
	/// bosses their animator.
	/// </summary>
	static GameObject Made(string spec)
	{
		string[] pair = spec.Split('=');
		string[] types = pair.Length > 1 ? pair[1].Split('+') : new[] { "SpriteRenderer" };
		return Prefab(pair[0], TypeNamed(types[0]), c =>
		{
			for (int i = 1; i < types.Length; i++)
			{
				Add(c.gameObject, TypeNamed(types[i]));
			}
			if (c is MoveableObject)
			{
				// The prefab's speed, in units a second (a level's settings may override an obstacle's).
				SetHidden(c, typeof(MoveableObject), "_speed", c is FastStar ? 2f : 1f);
			}
			if (c is Star)
			{
				Add<Animation>(c.gameObject);
				counts[c.GetType().Name + "._parts"] = c is SawStar ? 2 : 1;
			}
			if (c is Boss)
			{
				Add<BossAnimator>(Make("Boss Animator", c.transform));
			}
		}).gameObject;
	}

	static void SetHidden(object target, Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static Type TypeNamed(string name)
	{
		return typeof(Scenes).Assembly.GetType(name) ?? typeof(Scenes).Assembly.GetType("UnityEngine." + name, true);
	}

	/// <summary>
	/// Prefabs by type from "Type=Script+...".
	/// </summary>
	static List<A> Typed<E, A>(string specs, Func<E, GameObject, A> asset)
	{
		return new List<string>(specs.Split(',')).ConvertAll(spec =>
			asset((E)Enum.Parse(typeof(E), spec.Split('=')[0]), Made(typeof(E).Name.Replace("Type", " ") + spec)));
	}

	/// <summary>
	/// The obstacles' prefabs, for the level and for the Level Start preview.
	/// </summary>
	static void Obstacles(AssetManager assets)
	{
		Assets(assets, "obstacles", Typed(ObstaclePrefabs, (ObstacleType t, GameObject go) => new AssetManager.ObstacleAsset { type = t, obj = go }));
	}

	static GameObject SmokeAttack()
	{
		return Prefab<BossSmokeAttack>("Boss Smoke Attack", a =>
		{
			Add<ParticleSystem>(a.gameObject);
			Add<ParticleDestroyer>(a.gameObject);
			a.smokePrefab = Prefab<BossSmokeBomb>("Boss Smoke Bomb").gameObject;
		}).gameObject;
	}
}
