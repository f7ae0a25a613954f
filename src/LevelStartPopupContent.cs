/*
 * Sets up the level-start popup for a chosen level and handles what happens when the player
 * presses Play or closes the popup. Init must run after Awake has found the AssetManager; Init
 * loads the level's data and progress, then fills in the title, showcase, earned stars,
 * requirement row and a fixed number of pre-booster slots. While the popup is enabled, item-change
 * events update the counts on matching pre-booster buttons. Play either chains into a boss booster
 * popup, loads the game scene, or offers more energy. Every open, play and close is logged with
 * the level mode, a zero-padded level number and who opened the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using Holoville.HOTween;
using Ixtefen;

public class LevelStartPopupContent : PopupContent {
	
	DataManager dataManager;
	AssetManager assetManager;
	
	string levelSetName;
	LevelMode levelMode;
	int level;
	/// <summary>
	/// Only read by LogUIEvents, where it picks the "ByUser" or "ByGame" suffix.
	/// </summary>
	bool popupOpenedByUser;
	GameMode gameMode;
	
    #region Settable in Inspector
	[Header("Linked Objects")]
	public GameObject[] stars;
	/// <summary>
	/// PlayStarIdleAnimation uses indices 0 to 2, so at least three containers must be linked.
	/// </summary>
	public GameObject[] starContainers;
	[Space(5f)]
	public LevelStartShowcase showcase;
	
	public Transform reqContainer;
	public Transform boosterContainer;
	public TextMeshPro boosterLabel;
	
	public StandardButton btnPlay;
	
	[Header("Prefabs")]
	public GameObject reqItemPrefab;
	public GameObject reqTextPrefab;
	public GameObject boosterBtnPrefab;
	public GameObject boosterBtnBgPrefab;
	
	[Header("Sprites")]
	public Sprite reqSpriteBamboo;
	public Sprite reqSpriteBlade;
    #endregion
    List<PreBoosterButton> preBoosterButtons = new List<PreBoosterButton>();
    
    /// <summary>
    /// Order in which regular pre-boosters fill any slots still free after Shield and the special
    /// pre-boosters.
    /// </summary>
    static BoosterType[] preBoosterDisplayOrder = { BoosterType.Bomb, BoosterType.Thunderbolt, BoosterType.PowerSlash };
    /// <summary>
    /// Tried before the regular list; each entry is skipped when the current level does not suit
    /// it.
    /// </summary>
    static BoosterType[] specialPreBoosterDisplayOrder = { BoosterType.ExtraSlash, BoosterType.ExtraBamboo };
    
    /// <summary>
    /// Number of pre-booster slots; any slots left after the booster passes are filled with empty
    /// None buttons, so the row holds exactly this many here.
    /// </summary>
    int maxPreBoosterCount = 3;
    /// <summary>
    /// When set, buttons whose item has a soft-coin special cost switch to soft-coin display, and
    /// the buy popup receives this flag.
    /// </summary>
    bool useSpecialOfferForPreBoosters = true;

	/// <summary>
	/// Runs before Init, which passes the scene's AssetManager on to the showcase.
	/// </summary>
	void Awake () {
		assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
	}
	
	/// <summary>
	/// Sets the level fields before looking anything up, because the helpers read levelSetName and
	/// level. It uses DataManager.Instance and not the Awake lookup. Steps that build objects
	/// (requirements, pre-boosters) run once per call, so calling Init twice would add duplicates.
	/// </summary>
	public void Init (string aLevelSetName, LevelMode aLevelMode, int aLevel, bool openByUser) {
		dataManager = DataManager.Instance;
		
		levelSetName = aLevelSetName;
		levelMode = aLevelMode;
		level = aLevel;
		
		LevelData levelData = dataManager.GetLevelData(levelSetName, level);
		LevelProgressData levelProgressData = dataManager.GetUserLevelProgress(levelSetName, levelMode, level);
		
		gameMode = levelData.settings.gameMode;
		popupOpenedByUser = openByUser;
		
		popup.SetTitleText(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level));
		boosterLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_START/SELECT_BOOSTER");
		btnPlay.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/PLAY");

		// setup showcase
		showcase.Init(levelData, assetManager);
		
		// init level stars
		SetLevelStars(levelProgressData.stars);
		
		// requirements
		SetRequirements(levelData);
		
		// set pre-boosters
		SetPreBoosters(levelData);
		
		// let stars play some idle animation to delight player
		PlayStarIdleAnimation();
		
		// log UI events
		LogUIEvents("Open");

	}

	/// <summary>
	/// Only switches stars on, from index 0 up to count - 1; a count of 0 leaves every star as it
	/// was.
	/// </summary>
	void SetLevelStars (int count) {
		for(int i=0; i<count; i++){
			stars[i].SetActive(true);
		}
	}
	
	void SetRequirements (LevelData levelData) {
		LevelSettings settings = levelData.settings;
		List<LevelStartReqItem> reqItems = new List<LevelStartReqItem>();
		
		// a requirement to pass the level
		if (settings.gameMode == GameMode.Ballistics) {
			// Shown as the share of bamboo to clear: a target percent of 0.25 gives (1 - 0.25) *
			// 100 = 75, truncated to "75".
			float percent = (1f - settings.GetTargetPercent(dataManager.currentLevelMode)) * 100f;
			LevelStartReqItem item = AddRequirementItem(reqSpriteBamboo, 
														string.Format(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_START/X_PERCENT_BAMBOO"), ((int)percent).ToString()));
			reqItems.Add(item);
		}
		if (dataManager.currentLevelMode == LevelMode.Ninja) {
			// additional requirements in ninja slash mode
			int slashCount = settings.targetSlashCount;
			if (slashCount > 0) {
				// The rich-text size tag adds a slightly smaller space before the slash count.
				LevelStartReqItem item = AddRequirementItem(reqSpriteBlade,
															"<size=-1.5> </size>" + slashCount.ToString());
				reqItems.Add(item);
			}
		}
		
		// Lays the items out in a row centred on x = 0. With widths 2 and 1 and a 0.4 gap,
		// totalWidth is 3.4 and the start is -1.7. Item 0 then sits at -0.7, and item 1 at -0.7 +
		// 1 + 0.4 + 0.5 = 1.2, with the row ending at +1.7.
		int reqCount = reqItems.Count;
		if (reqCount > 0) {
			// calculate widths of labels and set them horizontally
			Vector3 pos = Vector3.zero;
			if (reqCount == 1) {
				reqItems[0].transform.localPosition = pos;
			} else {
				float itemGap = 0.4f;
				float totalWidth = 0f;
				float[] widths = new float[reqCount];
				for (int i=0; i<reqCount; i++) {
					float width = reqItems[i].GetSize().x;
					widths[i] = width;
					totalWidth += width;
				}
				totalWidth += (reqCount - 1) * itemGap;
				pos.x = -totalWidth * 0.5f;			// starting x
				
				for (int i=0; i<reqCount; i++) {
					float halfWidth = widths[i] * 0.5f;
					pos.x += halfWidth;
					if (i > 0) {
						pos.x += itemGap;
					}
					reqItems[i].transform.localPosition = pos;
					pos.x += halfWidth;
				}
			}
		} else if (settings.gameMode == GameMode.Boss) {
			// boss mode requirements
			GameObject obj = Instantiate(reqTextPrefab);
			// Reached only when no requirement item was made, so a boss level that also has a
			// ninja slash target shows the blade item, not this text.
			obj.transform.parent = reqContainer;
			obj.transform.localPosition = Vector3.zero;
			
			TextMeshPro label = obj.GetComponent<TextMeshPro>();
			label.text = I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_START/BEAT_THE_BOSS");
		}
	}
	
	LevelStartReqItem AddRequirementItem (Sprite sprite, string text) {
		GameObject obj = Instantiate(reqItemPrefab);
		obj.transform.parent = reqContainer;
		LevelStartReqItem item = obj.GetComponent<LevelStartReqItem>();
		item.Init(sprite, text);
		return item;
	}
	
	/// <summary>
	/// Fills slots in priority order: Shield first, then unlocked special pre-boosters, then
	/// unlocked regular pre-boosters the player has none of, then empty slots. Each pass stops once
	/// maxPreBoosterCount is reached. Positions are set only after the list is complete, so the
	/// total row width is known.
	/// </summary>
	void SetPreBoosters (LevelData levelData) {
		LevelSettings settings = levelData.settings;
		
		// Shield is always available
		AddPreBoosterButton(BoosterType.Shield);
		if (preBoosterButtons.Count < maxPreBoosterCount) {
			// if not enough items, add special items
			foreach (BoosterType type in specialPreBoosterDisplayOrder) {
				// if special pre-booster not avaialble for current state, goto the next
				if (type == BoosterType.ExtraSlash) {
					// Extra slashes only make sense in Ninja mode on a level with a slash target.
					if (dataManager.currentLevelMode != LevelMode.Ninja || settings.targetSlashCount == 0) {
						continue;
					}
				} else if (type == BoosterType.ExtraBamboo) {
					// Extra bamboo is never offered on boss levels.
					if (settings.gameMode == GameMode.Boss) {
						continue;
					}
				}
													
				
				if (dataManager.IsPreBoosterUnlocked(type)) {
					AddPreBoosterButton(type);
					
					if (preBoosterButtons.Count == maxPreBoosterCount) {
						break;
					}
				}
			}
		}
		if (preBoosterButtons.Count < maxPreBoosterCount) {
			// if not enough items, check items whose count is zero and add
			foreach (BoosterType type in preBoosterDisplayOrder) {
				// Regular boosters the player already owns are not added here; only those with a
				// count of zero are offered for purchase.
				if (dataManager.IsPreBoosterUnlocked(type) &&
					dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type)).count == 0) {
					
					AddPreBoosterButton(type);
					
					if (preBoosterButtons.Count == maxPreBoosterCount) {
						break;
					}
				}
			}
		}
		
		// fill remaining empty slot with empty buttons
		for (int i=preBoosterButtons.Count; i<maxPreBoosterCount; i++) {
			// Empty None buttons keep the row at a fixed slot count.
			AddPreBoosterButton(BoosterType.None);
		}
		
		// uniform positioning
		Vector3 pos = new Vector3(0, -1f, -0.2f);
		// Uses the same centring maths as the requirement row, but at y = -1 and z = -0.2.
		int count = preBoosterButtons.Count;
		if (count == 1) {
			preBoosterButtons[0].transform.localPosition = pos;
		}
		else if (count > 1) {
			float itemGap = 0.4f;
			float totalWidth = 0f;
			float[] widths = new float[count];
			for (int i=0; i<count; i++) {
				float width = preBoosterButtons[i].size.x;
				widths[i] = width;
				totalWidth += width;
			}
			totalWidth += (count - 1) * itemGap;
			pos.x = -totalWidth * 0.5f;			// starting x
			
			for (int i=0; i<count; i++) {
				float halfWidth = widths[i] * 0.5f;
				pos.x += halfWidth;
				if (i > 0) {
					pos.x += itemGap;
				}
				preBoosterButtons[i].transform.localPosition = pos;
                pos.x += halfWidth;
			}
		}
		
		// add background
		for (int i=0; i<count; i++) {
			// One background per button, copying the button's final position but at z = -0.1, so
			// the two sit at different depths. This is why it runs after the layout loop.
			GameObject obj = Instantiate(boosterBtnBgPrefab);
			obj.transform.parent = boosterContainer;
			Vector3 btnPos = preBoosterButtons[i].transform.localPosition;
			btnPos.z = -0.1f;
			obj.transform.localPosition = btnPos;
		}
	}
	
	/// <summary>
	/// Appends the new button to preBoosterButtons, which drives later layout, count updates and
	/// input toggling.
	/// </summary>
	PreBoosterButton AddPreBoosterButton (BoosterType type) {
		GameObject obj = Instantiate(boosterBtnPrefab);
		obj.transform.parent = boosterContainer;
		// Temporary position; SetPreBoosters overwrites it during layout.
		obj.transform.localPosition = new Vector3(0, -0.8f, -0.1f);
		
		PreBoosterButton btn = obj.GetComponent<PreBoosterButton>();
		btn.SetBoosterType(type);
		
		if (type != BoosterType.None) {
			InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
			// The button reads its starting count from the player's inventory item for this
			// booster type.
			if (useSpecialOfferForPreBoosters && item.settings.specialCost.coinType == CoinType.Soft) {
				btn.UseSoftCoin(true);
			}
			btn.count = item.count;
			
			// Routes the button's up event to OnPreBoosterButtonUp on this popup. None buttons
			// skip this block and get no receiver here.
			btn.useBroadcast = true;
			btn.useSpecificalMethod = true;
			btn.receiverGameObject = gameObject;
			btn.upMethodName = "OnPreBoosterButtonUp";
		}
		
		preBoosterButtons.Add(btn);
		
		return btn;
	}
	
	#region Event Handlers
	/// <summary>
	/// Events for items that do not map to a booster, or for boosters without a button in this
	/// popup, are ignored. Otherwise only the first button of that type is updated.
	/// </summary>
	void OnInGameItemChanged (InGameItem item) {
		BoosterType boosterType = InGameItemKeys.GetBoosterType(item.settings.key);
		if (boosterType == BoosterType.None) {
			return;
		}
		
		PreBoosterButton button = GetPreBoosterButton(boosterType);
		if (button == null) {
			return;
		}
		
		button.SetCount(item.count);
	}
	#endregion
	
	PreBoosterButton GetPreBoosterButton (BoosterType type) {
		foreach (PreBoosterButton button in preBoosterButtons) {
			if (button.boosterType == type) {
				return button;
			}
		}
		return null;
	}
	
	#region Animation
	/// <summary>
	/// Each star's cycle lasts the same 7.2 s (for example 2 + 0.3 + 0.2 + 0.3 + 4.4), so the 0.2 s
	/// stagger between the stars stays in place on every loop.
	/// </summary>
	void PlayStarIdleAnimation () {
		PlayStarIdleAnimation(0, 2f, 4.4f);
		PlayStarIdleAnimation(1, 2.2f, 4.2f);
		PlayStarIdleAnimation(2, 2.4f, 4.0f);
	}
	
	/// <summary>
	/// The scale is captured when this is called, and the star grows to 110% of that scale and then
	/// returns to it.
	/// </summary>
	void PlayStarIdleAnimation (int starIndex, float startDelay, float endDelay) {
		Transform starTrans = starContainers[starIndex].transform;
		Vector3 scale = starTrans.localScale;
		
		var enlarge = HOTween.To(starTrans, 0.3f,
							new TweenParms().Prop("localScale", scale * 1.1f)
											.Ease(EaseType.EaseInOutSine));
		var shrink = HOTween.To(starTrans, 0.3f, 
							new TweenParms().Prop("localScale", scale)
											.Ease(EaseType.EaseInOutSine));
		
		Sequence seq = new Sequence(new SequenceParms());
		seq.AppendInterval(startDelay);
		seq.Append(enlarge);
		seq.AppendInterval(0.2f);
		seq.Append(shrink);
		seq.AppendInterval(endDelay);
		
		// -1 makes the loop endless, and Restart replays the start delay each cycle.
		seq.loops = -1;
		seq.loopType = LoopType.Restart;
		seq.Play();
	}
	#endregion
	
	#region Button Events
	/// <summary>
	/// Only the "Play" button is handled. The Play event is logged whether or not the player has
	/// energy.
	/// </summary>
	void On_ButtonUp (Button button) {
		if (button == null) {
			return;
		}
		
		string name = button.buttonName;
		
		if (name == "Play") {
			// check if player has energy, show popup
			InGameItem energyItem = dataManager.energyItem;
			if (energyItem.count > 0) {
				// start game, load game scene			
				if (gameMode == GameMode.Boss) {
					// The boss booster popup is set as the next popup before this one closes, so
					// it opens in sequence.
					var bossBoosterPopup = PopupManager.CreateBossBoosterPopup(levelSetName, level, popup);
					popup.SetNextPopup(bossBoosterPopup);
					popup.Close(false, true);
				} else {
					// Non-boss levels go straight into the game scene.
					SceneManager.LoadGame(level, -1);	// normal level
				}
			} else {
				// This local popup hides the inherited popup field within this branch.
				Popup popup = PopupManager.CreateOutOfEnergyPopup("LevelStart");
				popup.Show(true, true);
				KTManager.Instance.ShowInterstitial(KTManager.ShowInterstitialPlace.NoEnoughEnergy);
            }
			
			// log UI events
			LogUIEvents("Play");
		}
	}
	#endregion
	
	/// <summary>
	/// Pre-boosters the player owns ignore taps here; only an empty count opens the buy popup.
	/// </summary>
	void OnPreBoosterButtonUp (PreBoosterButton button) {
		// if booster count is larger than 0, do not open booster buy popup
		if (button.count > 0) {
			return;
		}
		
		Popup popup = PopupManager.CreateBoosterBuyPopup(button.boosterType, true, useSpecialOfferForPreBoosters, false);
		popup.Show(true, true);
	}
	
	// UI event logging
	void LogUIEvents (string eventName) {
		// Example: Ninja mode, level 7, opened by the player gives
		// "UI:LevelStart:Ninja:Level0007:Open:ByUser"; "d4" pads the level to four digits.
		AnalyticsManager.LogEvent("UI:LevelStart:" + dataManager.currentLevelMode + ":Level" + level.ToString("d4") + ":" +
							eventName + ":" + (popupOpenedByUser ? "ByUser" : "ByGame"));
	}
	
	/// <summary>
	/// Turns input on or off for every pre-booster slot, empty ones included, and for Play.
	/// </summary>
	public override void OnButtonStatusChanged(bool enabled) {
        foreach (PreBoosterButton b in preBoosterButtons) {
			b.isActive = enabled;
		}
		btnPlay.isActive = enabled;
	}

	/// <summary>
	/// Closing clears any pre-boosters flagged for the next game, so the selection does not carry
	/// over into a later level.
	/// </summary>
	public override void OnCloseButtonPressed () {
		base.OnCloseButtonPressed();

        // unequip pre-booster-flagged items
        dataManager.ClearAllPreBoosterAmount();
        
		// log UI events
		LogUIEvents("Close");
	}
	
	#region Event Handlers
	/// <summary>
	/// The handler is removed in both OnDisable and OnDestroy; removing a delegate that is not
	/// subscribed has no effect, so doing it twice is harmless.
	/// </summary>
	void OnEnable () {
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
	}
	
	void OnDisable () {
		UnregisterEvents();
	}

	void OnDestroy () {
		UnregisterEvents();
	}
	
	void UnregisterEvents () {
		EventManager.OnInGameItemChanged -= OnInGameItemChanged;
	}
	#endregion
}
