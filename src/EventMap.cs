/*
 * Builds a special-event map from the event's asset bundle and places level spots and reward
 * chests on it. Init loads the numbered map-piece prefabs, runs the base map setup, then creates
 * one spot or chest per map point in the event data. Chest states are refreshed with every base
 * point refresh and whenever user rewards change, through the overridden subscribe hooks.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventMap : Map {
	#region Fields

	/// <summary>
	/// Chest components created by InitLevelPoints; UpdateMapChests re-initialises each one on
	/// every refresh.
	/// </summary>
	List<MapChest> chests = new List<MapChest>();


	#endregion

	#region Properties
	public GameObject mapPointPrefab;
	public GameObject mapChestPrefab;
	#endregion

	#region Public Functions
	/// <summary>
	/// 初始化
	/// </summary>
	/// <returns><c>true</c>, if init is succeeded, <c>false</c> otherwise.</returns>
	public bool Init(SpecialEventData eventData, LevelMode levelMode, AssetManager assetManager, CC_GradientRamp aGradiandRamp) {
		this.gradientRamp = aGradiandRamp;
		mapPieceItems = new List<MapPieceItem>();
		AssetBundle assetBundle = eventData.assetBundle;
		if (assetBundle == null) {
			return false;
		}

		// Pieces are numbered from 1 and loading stops at the first missing name, so a bundle with
		// map_piece_1, map_piece_2 and map_piece_4 loads only two pieces.
		int index = 1;
		while (true) {
			GameObject prefab = assetBundle.LoadAsset<GameObject>("map_piece_" + index);
			if (prefab != null) {
				mapPieceItems.Add(new MapPieceItem(prefab, null));
				index++;
			} else {
				break;
			}
		}

		// The bundle must at least contain map_piece_1, or Init fails before InitMap runs.
		if(mapPieceItems.Count == 0){
			return false;
		}
		InitMap(eventData.eventName, levelMode, assetManager);
		bool ins = InitLevelPoints(eventData);
		if (!ins) {
			return false;
		}

		// Reached only when every earlier step succeeded; it marks this level set as played in the
		// current mode.
		dataManager.userData.SetAsLevelSetPlayed(_levelSetName, _levelMode, true);
		return true;
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// 初始化node
	/// </summary>
	/// <returns><c>true</c>, if level points was inited, <c>false</c> otherwise.</returns>
	/// <param name="specialEventData">Special event data.</param>
	bool InitLevelPoints (SpecialEventData specialEventData) {
		foreach (SpecialEventData.MapPoint point in specialEventData.mapPoints) {
			if (point.type == SpecialEventData.MapPointType.Level) {
				MapPoint spot = Instantiate(mapPointPrefab).GetComponent<MapPoint>();
				spot.transform.parent = pointContainer;
				spot.transform.localPosition = point.position;
				// An empty id gives level 0; a non-numeric id makes int.Parse throw a
				// FormatException.
				spot.SetLevel(!string.IsNullOrEmpty(point.id) ? (int.Parse(point.id)) : 0);
				points.Add(spot);
			} else {
				// Every point type other than Level becomes a chest.
				MapChest mapChest = Instantiate(mapChestPrefab).GetComponent<MapChest>();
				mapChest.transform.parent = pointContainer;
				mapChest.transform.localPosition = point.position;
				mapChest.SetId(point.id);
				chests.Add(mapChest);
			}
		}
		return true;
	}

	protected override void UpdateMapPoints (bool showNextLevelAsActive)
	{
		base.UpdateMapPoints (showNextLevelAsActive);
		UpdateMapChests ();
	}

	private void UpdateMapChests ()
	{
		if(chests != null){
			RewardManager rewardManager = DataManager.Instance.rewardManager;
			// The reward key is the chest id, an underscore and the mode name, so id "chest1" in
			// Casual mode checks "chest1_Casual".
			string suffix = _levelMode.ToString();
			foreach(MapChest chest in chests){
				string chestId = chest.id;
				// Chests without an id are never initialised here.
				if(!string.IsNullOrEmpty(chestId)){
					chest.Init(rewardManager.IsRewardCollected(chestId + "_" + suffix), this);
				}
			}
		}
	}
	#endregion

	#region Private methods
	void OnUserRewardsChanged(){
		UpdateMapChests();
	}

	protected override void SubscribeEvents() {
		base.SubscribeEvents();
		EventManager.OnUserRewardsChanged += OnUserRewardsChanged;
	}

	protected override void UnsubscribeEvents() {
		base.UnsubscribeEvents();
		EventManager.OnUserRewardsChanged -= OnUserRewardsChanged;
	}
	#endregion
}
