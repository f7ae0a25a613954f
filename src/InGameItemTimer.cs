/*
 * A timer for an item refill that ends at the item's fill start plus its time cost; for example, a
 * start of 1000 and an amount of 300 end at 1300.
 */
using UnityEngine;

public class InGameItemTimer : Timer {

	protected	InGameItem		_item;
	
	public InGameItemTimer(string name, InGameItem inGameItem)
	: base(name, inGameItem.fillStartTime + inGameItem.settings.timeCost.amount) {
		_item = inGameItem;
	}
	
	public InGameItem item {
		get {
			return _item;
		}
	}

	protected override void OnTimeIsUp() {
		_isTimeUp = true;

		EventManager.TimerIsUp(this);

		// After raising the event, it restarts with a fresh end time while auto-fill is on and the
		// item is below its maximum; otherwise it stops.
		if (_item.settings.timeCost.autoFillEnabled &&
			_item.count < _item.settings.maxAmount) {
			SetEndTime(
				_item.fillStartTime + _item.settings.timeCost.amount);
			StartTimer();
		} else {
			StopTimer();
		}
	}
}
