/*
 * An item refill timer that also exposes the level mode and id of its roadblock, alongside the
 * item timing.
 */
using UnityEngine;

public class RoadblockTimer : InGameItemTimer {
	private	LevelMode		_levelMode;

	private	string			_roadblockId;

	public RoadblockTimer(string name
	, LevelMode levelMode
	, string roadblockId
	, InGameItem roadblockItem)
	: base(name, roadblockItem) {
		_levelMode = levelMode;
		_roadblockId = roadblockId;
	}

	public LevelMode levelMode {
		get {
			return _levelMode;
		}
	}

	public string roadblockId {
		get {
			return _roadblockId;
		}
	}
}
