using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Energy sent by friends flying into the energy cell of the dashboard. On arrival the collected
/// energy is moved into the energy item, then the receiver hears methodName and the effect removes
/// itself.
/// </summary>
public class CollectedEnergyUse : MonoBehaviour {
	[Header("Linked Objects")]
	public SpriteRenderer icon;

	GameObject receiver;
	object callbackValue;
	string methodName;

	public void Init (Vector3 startPosition, Vector3 endPosition, float duration, int sortingOrder, GameObject aReceiver, object aCallbackValue, string aMethodName) {
		receiver = aReceiver;
		callbackValue = aCallbackValue;
		methodName = aMethodName;

		icon.sortingOrder = sortingOrder;
		transform.position = startPosition;
		HOTween.To(transform, duration, new TweenParms().Prop("position", endPosition).Ease(EaseType.EaseInQuad).OnComplete(OnArrived));
	}

	void OnArrived () {
		DataManager.Instance.UseCollectedEnergy();

		if (receiver != null && methodName != null) {
			receiver.SendMessage(methodName, callbackValue);
		}
		Destroy(gameObject);
	}
}
