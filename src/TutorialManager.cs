/*
 * Runs in-level tutorials as sequences of actions taken from the data manager's tutorial data.
 * Init picks the tutorial for the current level and mode, SetTutorial loads a cloned action array
 * and an optional overall asset, and StartTutorial begins action 0. Each action shows a hand,
 * mask, label or tween or subscribes to game events; slices, bonus throws and uses, touches or
 * tween callbacks then reach OnActionCompleted, which removes that action's visuals and advances
 * until the last action marks the tutorial completed. Reset, disable and destroy all go through
 * Clear.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using miraTo;
public class TutorialManager : MonoBehaviour {
	#region Fields
	GameController gameController;
	DataManager dataManager;

	TutorialHand hand;
	TutorialMask mask;
	CNTutorialLable lable;

	/// <summary>
	/// Non-null means a tutorial is set; OnTutorialCompleted and Clear reset it to null, which
	/// turns hasActiveTutorial false.
	/// </summary>
	string _currentTutorialName;
	int _actionIndex;
	TutorialAction[] _actions;
	TutorialAction _currentAction;

	TutorialAsset _tutorialAsset;
	TutorialAsset _actionAsset;
	TutorialAsset _packshot;

	/// <summary>
	/// Set once a slice finishes the slash action, so touch-downs are ignored until the finger
	/// lifts; otherwise the same gesture could at once complete a following Point action.
	/// </summary>
	bool _actionWaitingTouchIsUp;

	/// <summary>
	/// The bonus thrown during a Bonus action; ShowBonusTapAction places the hand over it and does
	/// nothing once OnBonusUsed has cleared it.
	/// </summary>
	Bonus _watchingBonus;
	/// <summary>
	/// Game speed saved when a bonus throw sets the speed to 0, restored in OnBonusUsed.
	/// </summary>
	float lastGameSpeed;

	/// <summary>
	/// Starts false; guards Enable and Disable so each changes the active state only on a real
	/// transition.
	/// </summary>
	bool isDisabled;
	/// <summary>
	/// Set when Init starts a tutorial with the level; Clear then keeps the tutorial name and
	/// actions, and does not disable the manager, so the tutorial can run again after a game reset.
	/// </summary>
	bool isTutorialStartAtBeginingOfLevel;

	/// <summary>
	/// Tweened from 0 to 1 by HOTween only to get a timed completion callback; nothing in this
	/// class reads its value.
	/// </summary>
	[System.NonSerialized]
	public float animTime;
	#endregion

	#region Properties
	[Header ("Assets")]
	public TutorialAssetItem[] assetItems;

	[Header ("Prefabs")]
	public GameObject handPrefab;
	public GameObject maskPrefab;
	public GameObject lablePrefab;

	public bool hasActiveTutorial {
		get {
			return _currentTutorialName != null;
		}
	}

	public string currentTutorialName {
		get {
			return _currentTutorialName;
		}
	}

	public TutorialAction currentAction {
		get {
			return _currentAction;
		}
	}
	#endregion


	#region Public methods
	/**
	 * 初始化，判断是否需打开教程以及打开哪个教程
	 */
	public void Init(GameController controller) {
		gameController = controller;
		dataManager = DataManager.Instance;

		int level = gameController.level;
		string levelSetName = gameController.levelSetName;
		LevelMode levelMode = gameController.levelMode;
		string tutorialName = GetTutorialName(level, levelSetName, levelMode);
		if(tutorialName != null) {
			// Booster tutorials run only when the level offers that booster and it is not the
			// recommended one; with no booster list they do not run.
			bool runTutorial = true;
			if(Tutorial.IsBoosterTutorial(tutorialName)) {
				List<BoosterType> list;
				BoosterType recommendBooster;
				gameController.boosterController.GetBoosters(levelSetName, level, out list, out recommendBooster, false);
				if(list != null) {
					BoosterType boosterType = Tutorial.GetBoosterType(tutorialName);
					runTutorial = boosterType != recommendBooster && list.Contains(boosterType);
				} else {
					runTutorial = false;
				}
			}

			// A skipped or unknown tutorial disables the manager; with no tutorial name for the
			// level the manager is left as it is.
			if(runTutorial && SetTutorial(tutorialName)) {
				isTutorialStartAtBeginingOfLevel = true;
			} else {
				Disable();
			}
		}
	}

	/**
		设置当前教程，需要在StartTutorial调用前执行
	*/
	public bool SetTutorial(string tutorialName) {
		if(tutorialName == null) {
			return false;
		}

		// Actions are reloaded only for a different name or after they were cleared; setting the
		// already loaded tutorial again returns false and changes nothing.
		if(tutorialName != _currentTutorialName || _actions == null) {
			GetActionAndAssets(tutorialName, out _actions, out _tutorialAsset);
			// A failed lookup leaves _actions and _tutorialAsset null and keeps the previous name.
			if(_actions == null) {
				return false;
			}

			_currentTutorialName = tutorialName;

			return true;
		}
		return false;
	}

	/**
		Start tutorial
		返回是否启动教程
	*/
	public bool StartTutorial() {
		// SetTutorial must run first; a tutorial already recorded as completed is not restarted.
		if(_currentTutorialName == null) {
			return false;
		}
		if(IsTutorialCompleted( _currentTutorialName)) {
			return false;
		}

		Enable();

		if(_tutorialAsset) {
			_tutorialAsset.Show();
		}

		EventManager.TutorialStart(_currentTutorialName);

		_actionIndex = 0;
		_actionWaitingTouchIsUp = false;

		// Action 0 is read without a length check, so the tutorial's action array must not be
		// empty.
		SetAction(_actions[0]);
		StartCurrentAction();

		LogEvent("Start");

		return true;
	}

  
	/// <summary>
	/// Called by NextAction after the last action. It records completion in the data manager and
	/// clears the name, actions and current action; the overall asset fades over 1 second and its
	/// callback destroys it.
	/// </summary>
	void OnTutorialCompleted() {
		Debug.Log("Tutorial Completed: " + _currentTutorialName);

		if(hand) {
			hand.Destroy();
		}

		EventManager.TutorialComplete(_currentTutorialName);

		_packshot = CreatePackShot(_currentTutorialName);
		dataManager.TutorialCompleted(_currentTutorialName, true);

		_currentTutorialName = null;
		_actions = null;
		_currentAction = null;

		if(_tutorialAsset != null) {
			_tutorialAsset.Hide(1f);
		}

		LogEvent("Complete");
	}

	/**
		判断教程是否已经完成
	*/
	public bool IsTutorialCompleted(string tutorialName) {
		return dataManager.IsTutorialCompleted(tutorialName);
	}

	/**
	 *  根据关卡的参数判断该关卡是否适用与此教程
	 */
	public bool TutorialSuitableForThisLevel(string tutorialName, string levelSetName, LevelMode levelMode, int level) {
		TutorialData data = GetTutorialData (tutorialName);
		if (data == null) {
			return false;
		}

		// check condition
		bool bFlag = true;
		// A data level of 0 or less and an empty level set name act as wildcards, while the mode
		// flag always applies: level 0, empty set and forCasualMode true match any Casual level
		// and no Ninja level.
		if (bFlag && data.level > 0) {
			bFlag = data.level == level;
		}

		if (bFlag && (!string.IsNullOrEmpty (data.levelSetName))) {
			bFlag = data.levelSetName == levelSetName;
		}

		bFlag = bFlag && (levelMode == LevelMode.Casual && data.forCasualMode || levelMode == LevelMode.Ninja && data.forNinjaMode);

		return bFlag;
	}

	#endregion

	#region SetActions
	/**
	 *  根据 游戏当前关卡级关卡模式  获取 当前应该生效的教程跟教程名
	 */
	string GetTutorialName(int level, string levelSetName, LevelMode levelMode) {
		TutorialData data = GetTutorialData(level,levelSetName,levelMode);
		if(data != null) {
			string tutorialName = data.name;
			if(tutorialName != null) {
				// True only when the data is for the current mode alone, not for both modes.
				bool forCurrentLevelMode = levelMode == LevelMode.Casual && data.forCasualMode && !data.forNinjaMode || levelMode == LevelMode.Ninja && !data.forCasualMode && data.forNinjaMode;
				// A completed tutorial is still returned only when alwaysShow is set and the level
				// is Casual or the data is for Ninja mode alone; alwaysShow data for both modes is
				// rechecked for completion in Ninja mode.
				if(!data.alwaysShow || (!forCurrentLevelMode && levelMode != LevelMode.Casual)) {
					if(IsTutorialCompleted(tutorialName)) {
						tutorialName = null;
					}
				}
			}
			return tutorialName;
		}
		return null;
	}

	/**
	 *  根据 教程名 获取 TutorialData 
	 */
	TutorialData GetTutorialData(string tutorialName) {
		TutorialData[] tutorilsData = dataManager.tutorialsData;
		if(tutorilsData == null) {
			return null;
		}

		// Linear search; with duplicate names the first entry wins.
		foreach(TutorialData data in tutorilsData) {
			if(data.name == tutorialName) {
				return data;
			}
		}
		
		return null;
	}

	/**
	 *  根据 关卡信息 获取 TutorialData 
	 */
	TutorialData GetTutorialData(int level, string levelSetName, LevelMode levelMode) {
		TutorialData[] data = dataManager.tutorialsData;
		if (data == null)
			return null;
		else {
			// Needs an exact level and set name, unlike the wildcards in
			// TutorialSuitableForThisLevel; the first entry enabled for the mode wins.
			foreach (TutorialData item in data) {
				if (item.level == level && item.levelSetName == levelSetName) {
					if (levelMode == LevelMode.Casual && item.forCasualMode || levelMode == LevelMode.Ninja && item.forNinjaMode) {
					  return item;
				  }
				}
			}
			return null;
		}
	}

	/**
	 * 从TutorialData中获取 actions 和 assets
	 */
	void GetActionAndAssets(string tutorialName, out TutorialAction[] actions, out TutorialAsset asset) {
		actions = null;
		asset = null;
		TutorialData data = GetTutorialData(tutorialName);
		if(data == null) {
			return;
		}

		// Clone is shallow: the array is new, but its action objects are the ones held in the
		// tutorial data.
		actions = (TutorialAction[])data.actions.Clone();
		if(!String.IsNullOrEmpty(data.assetName)) {
			asset = CreateAsset(data.assetName);
			if(asset != null) {
				// The method name string must match OnTutorialAssetAnimDidFinish below.
				asset.SetCallback(gameObject, "OnTutorialAssetAnimDidFinish");
			}
		}
	}
	#endregion

	#region Actions manager
	/**
	 * 设置当前需要生效的action
	 */
	void SetAction(TutorialAction action) {
		_currentAction = action;
		// OnReady runs when an action becomes current; with autoStartNextAction false the action
		// then waits here until StartCurrentAction is called.
		_currentAction.OnReady(this);
	}

	/**
		Start current action
	*/
	public void StartCurrentAction() {
		// An action already marked playing is not started again, which avoids a second hand or
		// double event subscriptions.
		if(_currentAction == null || _currentAction.isPlaying) {
			return;
		}

		// Within this class, Wait and Text actions complete by themselves, Slash and Bonus through
		// game events, Point on a touch-down and Touch through UserTouched; Booster actions finish
		// only through CurrentActionCompleted.
		if(_currentAction.type == TutorialAction.TutorialActionType.Slash) {
			StartSlashAction ((TutorialSlashAction)_currentAction);
		} else if(_currentAction.type == TutorialAction.TutorialActionType.Bonus) {
			StartBonusAction((TutorialBonusAction)_currentAction);
		} else if(_currentAction.type == TutorialAction.TutorialActionType.Booster) {
			StartBoosterAction((TutorialBoosterAction)_currentAction);
		} else if(_currentAction.type == TutorialAction.TutorialActionType.Wait) {
			StartWaitAction((TutorialWaitAction)_currentAction);
		} else if(_currentAction.type == TutorialAction.TutorialActionType.Point) {
			StartPointAction((TutorialPointAction)_currentAction);
		} else if(_currentAction.type == TutorialAction.TutorialActionType.Touch) {
			StartTouchAction((TutorialTouchAction)_currentAction);
		} else if(_currentAction.type == TutorialAction.TutorialActionType.Text) {
			StartTextAction((TutorialTextAction)_currentAction);
		}

		if(!String.IsNullOrEmpty(_currentAction.assetName)) {
			_actionAsset = CreateAsset(_currentAction.assetName);
			if(_actionAsset != null) {
				_actionAsset.SetCallback(gameObject, "OnActionAssetAnimDidFinish");
				_actionAsset.Show();
			}
		}

		// The logged index is 1-based, so action 0 logs as Action_1.
		LogActionEvent(_actionIndex+1, _currentAction.type.ToString(), "Start");

		// OnStart runs last, after the visuals, the asset and the log.
		_currentAction.OnStart();
	}

	void StartSlashAction(TutorialSlashAction action) {
		InitHand();
		hand.StartSlashAnimation(action.point1, action.point2);
		// The subscription is removed by UnregisterActionEvents when the action completes or the
		// tutorial is cleared.
		EventManager.OnShapeSliced += OnShapeSliced;
	}

	void StartBonusAction(TutorialBonusAction action) {
		EventManager.OnBonusThrowed += OnBonusThrowed;
		EventManager.OnBonusUsed += OnBonusUsed;
	}

	void StartBoosterAction(TutorialBoosterAction action) {
		if(action.isMaskEnabled) {
			InitMask(action.point, action.circleSize, miraTo.Config.sortinglayerNameGameGUI, 0.5f);
			mask.Show(0.25f);
		}

		InitHand(miraTo.Config.sortinglayerNameGameGUI);
		Vector2 point = action.point;
		// The hand sits half the circle size above the centre, on the circle's top edge, with
		// angle 180; point (0,0) with circleSize 2 gives (0,1).
		point.y = point.y + action.circleSize * 0.5f;
		hand.StartPointAnimation(point, 180f);
	}

	void ShowBonusTapAction(TweenEvent e) {
		if(_watchingBonus == null) {
			return;
		}

		// parms[0] is the action passed to OnComplete in OnBonusThrowed.
		TutorialBonusAction action = (TutorialBonusAction)e.parms[0];

		// The bonus lives in the perspective camera's world; its position is projected to the
		// screen and back into the orthographic GUI camera's world so the hand and mask sit over
		// it.
		Vector3 screenPos = GameController.cameraPerspective.WorldToScreenPoint(_watchingBonus.transform.position);
		Vector2 point2 = GameController.cameraOrthographic.ScreenToWorldPoint(screenPos);

		InitHand(miraTo.Config.sortinglayerNameGameGUI);
		hand.StartTapAnimation(point2, 0f);

		if(action.isMaskEnabled) {
			// This mask uses a fixed circle size of 1.75.
			InitMask(point2, 1.75f, miraTo.Config.sortinglayerNameGameGUI, 0.25f);
			mask.Show(0.25f);
		}
	}

	void StartWaitAction(TutorialWaitAction action) {
		animTime = 0f;
		// After action.duration seconds the tween's completion calls OnActionCompleted(true);
		// Clear's HOTween.Kill cancels it.
		HOTween.To(this, action.duration, new TweenParms().IntId(Config.tweenIdGame).Prop("animTime", 1f).OnComplete(new TweenDelegate.TweenCallback(OnActionCompleted)));
	}

	void StartPointAction(TutorialPointAction action) {
		if(action.isMaskEnabled) {
			InitMask(action.point, action.circleSize, action.sortingLayerName, 0.65f);
			mask.Show(0.25f);
		}

		InitHand(action.sortingLayerName);
		Vector2 point = action.point;
		// Angle is converted from degrees to radians for Mathf.Cos, as the hand uses degrees; with
		// angle 0 the hand sits 0.4 × circleSize below the point.
		point.y -= action.circleSize * 0.4f * Mathf.Cos(action.angle * Mathf.Deg2Rad);
		if(action.useArrowSprite) {
			hand.UseArrowSprite();
		}
		hand.StartPointAnimation(point, action.angle);
	}

	/**
	 * 显示一个触摸手势，伴有一个黑色透明罩
	 */
	void StartTouchAction (TutorialTouchAction action) {
		Vector2 point = action.point;
		float circleSize = action.circleSize;
		float angle = action.angle;
		// Converts the angle plus 180 degrees to radians; angle 0 gives π, so the arrow point
		// moves down by circleSize × 0.5; the offset turns with the hand, so 90 moves it right.
		float existAngleRadian = (angle + 180f) * (Mathf.PI / 180.0f);
		if (action.isMaskEnabled) {
			InitMask(point, circleSize, action.sortingLayerName, 0.5f);
			mask.Show(0.25f);
		}

		InitHand(action.sortingLayerName);
		Vector2 arrowPoint = point;
		arrowPoint.y += Mathf.Cos (existAngleRadian) * circleSize * 0.5f;
		arrowPoint.x -= Mathf.Sin (existAngleRadian) * circleSize * 0.5f;
		// A non-zero angle rotates the hand transform itself about z, and StartPointAnimation then
		// gets angle 0.
		if (angle != 0) {
			this.hand.transform.localRotation = Quaternion.Euler (0f, 0f, angle);
		}
		hand.StartPointAnimation(arrowPoint, 0f);
	}

	void StartTextAction(TutorialTextAction action) {
		// The label is not removed when the action completes; it stays until the next text action
		// replaces it.
		InitLable(action.point, action.textId, null);
		// Invoke with zero delay completes the action later rather than inside StartCurrentAction,
		// so OnStart and the Start log run first.
		Invoke ("OnActionCompleted", 0f);
	}

	void NextAction(bool autoStartNextAction) {
		_actionIndex++;
		// With 3 actions, completing index 2 makes the index 3, which equals the length and ends
		// the tutorial.
		if (_actionIndex == _actions.Length) {
			OnTutorialCompleted ();
		} else {
			SetAction (_actions [_actionIndex]);
			if (autoStartNextAction) {
				StartCurrentAction ();
			}
		}
	}

	/**
	 *  条件 该动作需要处于一个非结束状态
	 *      condition: action is alively
	 */
	public void CurrentActionCompleted(bool autoStartNextAction = true) {
		// Only an action that is playing is completed, so stale or repeated calls are ignored.
		if (_currentAction != null && _currentAction.isPlaying) {
			OnActionCompleted (autoStartNextAction);
		} 
	}

	void OnActionCompleted() {
		OnActionCompleted(true);
	}

	/**
	 *  动画动作完成
	 */
	void OnActionCompleted(bool autoStartNextAction) {
		
		// Analytics run before the null check, with the index of the action being completed.
		SendEventPointMsg ();

		if(_currentAction == null) {
			return;
		}

		UnregisterActionEvents(_currentAction.type);

		if(hand != null) {
			// The hand field is cleared, so the next action's InitHand creates a new hand.
			hand.Stop(true);
			hand = null;
		}

		if(mask != null) {
			mask.Hide(0.2f);
			mask = null;
		}

		if(_actionAsset != null) {
			_actionAsset.Hide(0.25f);
			_actionAsset = null;
		}

		LogActionEvent(_actionIndex+1, _currentAction.type.ToString(), "Complete");

		_currentAction.OnStop();
		// The current action is cleared before advancing; NextAction then sets the next one, or
		// completion clears the rest.
		_currentAction = null;
			
		NextAction (autoStartNextAction);
	}

	/**
	 * 某个action完成时取消监听其他 非当前action事件，避免冲突发生
	 */
	void UnregisterActionEvents(TutorialAction.TutorialActionType type) {
		if (type == TutorialAction.TutorialActionType.Slash) {
			EventManager.OnShapeSliced -= OnShapeSliced;
		}
		else if (type == TutorialAction.TutorialActionType.Bonus) {
			EventManager.OnBonusThrowed -= OnBonusThrowed;
			EventManager.OnBonusUsed -= OnBonusUsed;
		}
	}

	/**
	 *  Get next tutorial action
	 */
	public TutorialAction GetNextTutorialAction() {
		// Returns null when the current action is the last, for example index 2 of 3 actions.
		if(_actions == null || _actions.Length == _actionIndex + 1) {
			return null;
		}
		return _actions[_actionIndex+1];
	}

	/*
	 * 判断用户是否拖动到正确的点
	 */
	public bool IsCorrectSlice(IntersectionPoint slicePoint1, IntersectionPoint slicePoint2) {
		// Reads _currentAction without a null check, so call only while an action is current.
		if(_currentAction.type != TutorialAction.TutorialActionType.Slash) {
			return false;
		}

		TutorialSlashAction action =  (TutorialSlashAction)_currentAction;
		Vector2 actionPoint1 = action.point1;
		Vector2 actionPoint2 = action.point2;
		float tolerance = action.tolerance;
		// The slice may run either way: its ends match point1 and point2 in order or swapped.
		bool sliceIsTrue = (IsTwoPointNearest(slicePoint1, actionPoint1, tolerance) && IsTwoPointNearest (slicePoint2, actionPoint2, tolerance)) ||
			(IsTwoPointNearest(slicePoint1, actionPoint2, tolerance) && IsTwoPointNearest(slicePoint2, actionPoint1, tolerance));
		return sliceIsTrue;
	}

	/*
	 *  用户touch的点 是否在当前引导 划过的点 
	 */
	bool IsTwoPointNearest(IntersectionPoint point1, Vector2 point2, float tolerance) {
		// A square per-axis box, not a circle: tolerance 0.5 accepts an offset of (0.5, 0.5).
		return Mathf.Abs(point1.x - point2.x) <= tolerance && Mathf.Abs(point1.y - point2.y) <= tolerance;
	}
	/*
	 * 判断action的触摸事件是否匹配（相等）
	 */
	public void UserTouched(string actionName) {
		// Completes only a Touch action whose name equals actionName.
		if(_currentAction.type != TutorialAction.TutorialActionType.Touch || _currentAction.name != actionName) {
			return;
		}
		OnActionCompleted();
	}
	#endregion

	#region Prefabs & Assets
	/**
	 * 根据资源名称获取特效asset
	 */
	TutorialAsset CreateAsset(string assetName) {
		GameObject prefabObj = FindAssetPrefab(assetName);
		if(prefabObj == null) {
			return null;
		}

		GameObject gameObj = Instantiate(prefabObj);
		gameObj.transform.position = Vector3.zero;
		return gameObj.GetComponent<TutorialAsset>();
	}

	/**
	  * 在配置中查找某个教程资源
	  */
	GameObject FindAssetPrefab(string name) {
		// assetItems are set in the inspector; the first item with a matching name wins.
		foreach(TutorialAssetItem assetItem in assetItems) {
			if(assetItem.name == name) {
				return assetItem.prefab;
			}
		}

		return null;
	}

	TutorialAsset CreatePackShot(string tutorialName) {
		GameObject obj = null;
		if(obj) {
			TutorialAsset asset =  Instantiate(obj).GetComponent<TutorialAsset>();
			asset.SetCallback(gameObject, "OnPackShotAnimDidFinish");
			asset.Show ();

			return asset;
		}

		return null;
	}

	/**
	  * 资源完成
	  */
	void OnTutorialAssetAnimDidFinish(TutorialAsset asset) {
		Destroy(asset.gameObject);
		_tutorialAsset = null;
	}

	void OnActionAssetAnimDidFinish(TutorialAsset asset) {
		Destroy(asset.gameObject);
	}

	void OnPackShotAnimDidFinish(TutorialAsset asset) {
		Destroy(asset.gameObject);
		_packshot = null;
	}
	#endregion

	#region Mask & Hand & Lable
	void InitMask(Vector2 point, float circleSize, string sortingLayerName = null, float alpha = 0.65f) { 
		// An existing mask is reused and re-initialised; OnActionCompleted clears the field after
		// hiding it, so each action gets a new instance.
		if (mask == null) {
			mask = Instantiate (maskPrefab).GetComponent<TutorialMask> ();
		}
		mask.Init (GameController.cameraOrthographic, alpha, point, circleSize, sortingLayerName);
	}

	void InitHand(string sortingLayerName = null) {
		if(hand == null) {
			hand = Instantiate(handPrefab).GetComponent<TutorialHand>();
		}
		hand.Init(sortingLayerName);
	}

	void InitLable(Vector2 point, string textID, string sortingLayerName = null) {
		// The previous label is destroyed first; an empty text id creates no new one.
		if (this.lable != null) {
			this.lable.InDestroy ();
		}
		if (!string.IsNullOrEmpty (textID)) {
			this.lable = UnityEngine.Object.Instantiate (this.lablePrefab).GetComponent<CNTutorialLable> ();
			this.lable.Init (point, textID, sortingLayerName);
		}
	}
	#endregion

	#region Bonus & Dispose
	/**
	  * 游戏投掷道具
	  */
	void OnBonusThrowed(Bonus bonus) {
		// Subscribed only during Bonus actions; the type check still stops a throw from acting on
		// any other action.
		if(_currentAction.type != TutorialAction.TutorialActionType.Bonus){
			return;
		}
		BonusType type = ((TutorialBonusAction)_currentAction).bonusType;
		// BonusType.None matches every thrown bonus.
		if(type != BonusType.None && type != bonus.type){
			return;
		}

		// The saved speed is restored by OnBonusUsed; after a 1.25-second tween,
		// ShowBonusTapAction shows the tap hand over the bonus.
		lastGameSpeed = gameController.gameSpeed;
		gameController.SetGameSpeed(0f, 1f);

		animTime = 0f;
		HOTween.To(this, 1.25f, new TweenParms().IntId(Config.tweenIdGame).Prop("animTime", 1f).OnComplete(new TweenDelegate.TweenCallbackWParms(this.ShowBonusTapAction), _currentAction));

		_watchingBonus = bonus;
	}

	/**
	  * 当前（有这个教程）bonus被使用
	  */
	void OnBonusUsed(Bonus bonus) {
		// Restores the saved speed, except for the Buddha bonus, which uses
		// PowerUpController.buddhaTimeFactor; every used bonus completes the action, whatever its
		// type.
		gameController.SetGameSpeed((bonus.type != BonusType.Buddha) ? lastGameSpeed : PowerUpController.buddhaTimeFactor, 0.5f);

		_watchingBonus = null;

		OnActionCompleted();
	}

	/**
	  * shape被划开的事件
	  */
	void OnShapeSliced(float slicePercent) {
		// Completes on any slice event; the flag is set after completion, so it also blocks
		// touch-downs for a Point action that started in that call.
		OnActionCompleted();
		_actionWaitingTouchIsUp = true;
	}
		

	void OnTouchUp(Gesture gesture) {
		_actionWaitingTouchIsUp = false;
	}
		
	/**
	  * 手势事件
	  */
	void OnTouchDown(Gesture gesture) {
		if(_actionWaitingTouchIsUp || _currentAction == null) {
			return;
		}

		// Only Point actions complete on a touch-down.
		if(_currentAction.type == TutorialAction.TutorialActionType.Point) {
			OnActionCompleted();
		}
		
	}
		
	/// <summary>
	/// Bound to EventManager.OnGameReset in OnEnable.
	/// </summary>
	void Reset() {
		LogEvent("Reset");
		Clear ();
	}
		
	void Clear() {
		if(_currentTutorialName == null) {
			return;
		}

		if(_currentAction != null) {
			UnregisterActionEvents(_currentAction.type);
		}
			
		if(hand) {
			Destroy(hand.gameObject);
			hand = null;
		}
		if(mask) {
			Destroy(mask.gameObject);
			mask = null;
		}

		if(_tutorialAsset != null) {
			Destroy(_tutorialAsset.gameObject);
			_tutorialAsset = null;
		}

		if(_actionAsset != null) {
			Destroy(_actionAsset.gameObject);
			_actionAsset = null;
		}

		if(_packshot != null) {
			Destroy(_packshot.gameObject);
			_packshot = null;
		}

		_actionIndex = 0;
		_currentAction = null;
		_watchingBonus = null;
		_actionWaitingTouchIsUp = false;

		// A tutorial started with the level keeps its name and actions so StartTutorial can run it
		// again; any other tutorial is dropped and the manager disabled.
		if(!isTutorialStartAtBeginingOfLevel) {
			_currentTutorialName = null;
			_actions = null;
			Disable();
		}

		// Kills this object's tweens so pending wait or bonus callbacks do not fire on cleared
		// state.
		HOTween.Kill(this);
	}

	void Enable() {
		if(!isDisabled) {
			return;
		}

		isDisabled = false;
		gameObject.SetActive(true);
	}

	void Disable() {
		if(isDisabled) {
			return;
		}

		// Deactivating triggers OnDisable, which unsubscribes the reset and touch events and
		// clears a current action; Enable's SetActive(true) triggers OnEnable, which subscribes
		// them again.
		isDisabled = true;
		gameObject.SetActive(false);
	}
		
	void LogEvent(string eventName) {
		// For example "Tutorial:Slash:Start".
		AnalyticsManager.LogEvent("Tutorial:" + currentTutorialName + ":" + eventName);
	}

	void LogActionEvent(int index, string type, string eventName) {
		// For example "Tutorial:Slash:Action_1_Slash:Start".
		AnalyticsManager.LogEvent("Tutorial:" + currentTutorialName + ":Action_" + index + "_" + type + ":" + eventName);
	}

	/********************** UnityEngine *****************************/
	void OnEnable() {
		EventManager.OnGameReset += Reset;

		EasyTouch.On_TouchUp += OnTouchUp;
		EasyTouch.On_TouchDown += OnTouchDown;
	}

	void OnDisable() {
		UnregisterEvents();
		if(_currentAction != null) {
			Clear ();
		}
	}

	void OnDestroy() {
		UnregisterEvents();

		// Logs the event if it is not cleared.
		if(_currentAction != null) {
			LogEvent("Quit");
			Clear();
		}

		// Drops the controller and prefab references after cleanup.
		Dispose();
	}

	void UnregisterEvents() {
		EventManager.OnGameReset -= Reset;

		EasyTouch.On_TouchUp -= OnTouchUp;
		EasyTouch.On_TouchDown -= OnTouchDown;
	}
		
	void SendEventPointMsg(){
		// Runs at the start of every OnActionCompleted, before _actionIndex advances, so each case
		// is the 0-based index of the action being completed; case 1 fires as the second action
		// completes.
		print(currentTutorialName + " " + _actionIndex);
		if (currentTutorialName == "Slash") {
			switch (_actionIndex) {
			case 1:
				Yodo1SDK.CustomEvent ("Tutorial_Slash1", null, null);
				break;
			case 3:
				Yodo1SDK.CustomEvent ("Tutorial_Slash2", null, null);
				break;
			case 6:
				Yodo1SDK.CustomEvent ("Tutorial_Ribbon", null, null);
				break;
			case 10:
				// At this step it also subscribes to level complete and level end; OnLevelEnd
				// removes both handlers, and LevelComplete removes only its own.
				EventManager.OnLevelComplete += LevelComplete;
				EventManager.OnLevelEnd += OnLevelEnd;
				Yodo1SDK.CustomEvent ("Tutorial_TryAgain", null, null);
				break;
			}
		}
		if (currentTutorialName == Tutorial.TUTORIAL_BONUS_TOUCH) {
			switch (_actionIndex) {
			case 1:
				Yodo1SDK.CustomEvent ("Tutorial_Buddha", null, null);
				break;
			}
		}
		if (currentTutorialName == Tutorial.TUTORIAL_ICE_BONUS) {
		
			switch (_actionIndex) {
			case 0:
				Yodo1SDK.CustomEvent ("Tutorial_Unlocked_Level51", null, null);
				break;
			case 5:
				Yodo1SDK.CustomEvent ("Tutorial_Step1_IceProp", null, null);
				break;
			case 8:
				Yodo1SDK.CustomEvent ("Tutorial_Step2_IceProp", null, null);
				break;
			case 11:
				Yodo1SDK.CustomEvent ("Tutorial_Step3_IceProp", null, null);
				break;
			}
		}
		if (currentTutorialName == "BambooStar") {
		
			switch (_actionIndex) {
			case 1:
				Yodo1SDK.CustomEvent ("Tutorial_Slash1_BambooDart", null, null);
				break;
			case 3:
				Yodo1SDK.CustomEvent ("Tutorial_Slash2_BambooDart", null, null);
				break;
			case 4:
				Yodo1SDK.CustomEvent ("Tutorial_Slash3_BambooDart", null, null);
				break;
			}
		}
		if (currentTutorialName == Tutorial.TUTORIAL_THUNDERBOLT_BOOSTER) {
		
			switch (_actionIndex) {
			case 1:
				Yodo1SDK.CustomEvent ("Tutorial_Step1Thunderbolt", null, null);
				break;
			case 3:
				Yodo1SDK.CustomEvent ("Tutorial_Step2Thunderbolt", null, null);
				break;
			case 4:
				Yodo1SDK.CustomEvent ("Tutorial_Step3Thunderbolt", null, null);
				break;
			}
		}
		if (currentTutorialName == Tutorial.TUTORIAL_POWER_SLASH_BOOSTER) {
			switch (_actionIndex) {
			case 3:
				Yodo1SDK.CustomEvent ("Tutorial_Step1PowerSlash", null, null);
				break;
			case 4:
				Yodo1SDK.CustomEvent ("Tutorial_Step2PowerSlash", null, null);
				break;
			}
		}
		// These two tutorials send their event on every action completion, not at one step.
		if (currentTutorialName == "NinjaMode") {
			Yodo1SDK.CustomEvent ("Tutorial_Master_Slashtips", null, null);
		}
		if (currentTutorialName == Tutorial.TUTORIAL_DRAGON_BREATH_BOOSTER) {
			Yodo1SDK.CustomEvent ("Tutorial_Step1Dragonrbeath", null, null);
		}
	}
	
	void LevelComplete ()
	{
		AnalyzeManager.SendAnalyzeWithLimitTimes ("Tutorial_Win_Level1", 1, null, null);
		print ("LevelComplete");

		EventManager.OnLevelComplete -= LevelComplete;
	}
	void OnLevelEnd ()
	{
		EventManager.OnLevelComplete -= LevelComplete;
		EventManager.OnLevelEnd -= OnLevelEnd;
	}

	public void Dispose() {
		gameController = null;

		handPrefab = null;
		maskPrefab = null;
		lablePrefab = null;
	}
	#endregion

	/// <summary>
	/// Inspector entry pairing a name, as used by the assetName of tutorial data and actions, with
	/// the prefab that CreateAsset instantiates.
	/// </summary>
	[System.Serializable]
	public class TutorialAssetItem {
		public string name;
		public GameObject prefab;
	}
}
