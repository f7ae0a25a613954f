/*
 * Keeps a badge in sync with the player's total collected energy, setting it once at Start and
 * again on each friend energy event, when it also fires the Animator's "Bounce" trigger.
 */
using UnityEngine;

public class MessagesContentCollectedEnergy : MonoBehaviour {
	
	DataManager dataManager;
	Animator animator;
	int energyCount;
	
    #region Settable In Inspector
	[Header("Linked Objects")]
	public NumberBadge badge;
	public SpriteRenderer fx;
    #endregion

	void Awake () {
		dataManager = DataManager.Instance;
		animator = GetComponent<Animator>();
	}
	
	void Start () {
		badge.SetColors(new Color(0, 0, 0, 0.55f), Color.white);
		ChangeCount(dataManager.collectedEnergyCount, false);
	}

	/// <summary>
	/// No-op when the value is unchanged, so repeated events do not replay the bounce.
	/// </summary>
	void ChangeCount (int anEnergyCount, bool withAnimation=true) {
		if (energyCount == anEnergyCount) {
			return;
		}
			
		energyCount = badge.number = anEnergyCount;
		
		if (withAnimation) {
			animator.SetTrigger("Bounce");
		}
	}

	#region Event Handler
	/// <summary>
	/// Ignores the received amount and re-reads the stored total, so the badge shows the sum and
	/// not the last gift.
	/// </summary>
	void OnEnergyReceivedFromFriend (int count) {
		ChangeCount(dataManager.collectedEnergyCount, true);
	}
	#endregion
	
	void OnEnable () {
		EventManager.OnEnergyReceivedFromFriend += OnEnergyReceivedFromFriend;
	}
	
	void OnDisable () {
		UnregisterEvents();
	}

	void OnDestroy () {
		UnregisterEvents();
	}
	
	void UnregisterEvents () {
		EventManager.OnEnergyReceivedFromFriend -= OnEnergyReceivedFromFriend;
	}
}
