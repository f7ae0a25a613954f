/*
 * A scene component whose id and pointType setters rename its GameObject and refresh the optional
 * label; for example, Level with id "12" gives the name "Level  - 12" and the label "12", while
 * any other type shows "C".
 */
using UnityEngine;

using TMPro;

public class EventMapPoint : MonoBehaviour {

	[SerializeField] private string _id; 
	[SerializeField] private SpecialEventData.MapPointType _pointType;
	public TextMeshPro label;

	public string id { get { return _id; } set { _id = value; UpdateLabels(); } }
	public SpecialEventData.MapPointType pointType { get { return _pointType; } set { _pointType = value; UpdateLabels(); } }

	private void UpdateLabels() {
		name = (_pointType == SpecialEventData.MapPointType.Level ? "Level " : "Chest ") + " - " + _id;
		if (label != null) {
			label.text = _pointType == SpecialEventData.MapPointType.Level ? _id : "C";
		}
	}
}
