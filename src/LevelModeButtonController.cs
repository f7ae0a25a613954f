/*
 * Keeps a vertical column of LevelModeButtons, one for each level set and mode pair. It
 * instantiates them from a prefab under its own transform and passes their taps on to mapMenu. A
 * button's slot depends only on its list index, so removing one moves the ones after it up. Show
 * and Hide are staggered by index.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class LevelModeButtonController : MonoBehaviour
{
	[Header("Linked Objects")]
	public MapMenu mapMenu;
	
	[Header("Prefabs")]
	public GameObject levelModeButtonPrefab;
	
	private List<LevelModeButton> _buttons = new List<LevelModeButton>();
	
	public List<LevelModeButton> buttons {
		get {
			return _buttons;
		}
	}
	
	public void ShowButtons (bool withAnimation = true)
	{
		for (int i = 0; i < _buttons.Count; ++i) {
			// The delay grows by 0.1 s per index: i = 0 waits 0.1 s and i = 2 waits 0.3 s.
			_buttons[i].Show(withAnimation, 0.1f + i * 0.1f);
		}
	}
	
	public void HideButtons (bool withAnimation = true)
	{
		for (int i = 0; i < _buttons.Count; ++i) {
			_buttons[i].Hide(withAnimation, 0.1f + i * 0.1f);
		}
	}
	
	public LevelModeButton AddButton (string levelSetName, LevelMode levelMode, bool unlocked, bool visible, Sprite iconOn, Sprite iconOff)
	{
		// A duplicate key returns null, not the existing button.
		var cachedButton = GetButton(levelSetName, levelMode);
		if (cachedButton != null)
			return null;
		
		var obj = Instantiate(levelModeButtonPrefab);
		var button = obj.GetComponent<LevelModeButton>();
		
		button.transform.parent = transform;
		// The new button goes into the next free slot below the current ones.
		button.Init(levelSetName, levelMode, GetButtonPosition(_buttons.Count), iconOn, iconOff, this);
		button.Unlocked(unlocked);
		
		// Sadece gozukecek button'lari ayarla
		if (!visible)
			button.Hide(false);
		
		_buttons.Add(button);
		
		return button;
	}
	
	/// <summary>
	/// After removal the remaining buttons slide to their new slots. For example, the old index 1
	/// moves from y = -1.412 to y = 0.
	/// </summary>
	public void RemoveButton (string levelSetName, LevelMode levelMode)
	{
		var cachedButton = GetButton(levelSetName, levelMode);
		if (cachedButton == null)
			return;
		
		_buttons.Remove(cachedButton);
		Destroy(cachedButton.gameObject);
		
		int i = 0;
		foreach (var button in _buttons)
			button.ChangePosition(GetButtonPosition(i++));
	}

	private Vector3 GetButtonPosition (int index)
	{
		// Slots are 1.412 units apart going down. x is replaced by the button's GetPosition on
		// Show, Hide and Selected.
		return new Vector3(-0.538f, index * -1.412f, -1);
	}
	
	public void RemoveAllButtons ()
	{
		foreach (var button in _buttons)
			Destroy(button.gameObject);
		
		_buttons.Clear();
	}
	
	/// <summary>
	/// The button for this key must already exist, since the result of GetButton is used directly.
	/// </summary>
	public void UnlockButton (string levelSetName, LevelMode levelMode)
	{
		var cachedButton = GetButton(levelSetName, levelMode);
		cachedButton.UnlockWithAnimation();
	}
	
	public void SetButtonSelected (string levelSetName, LevelMode levelMode, bool withAnimation = true, bool showPositionAnimation = true)
	{
		// Every button gets a call; only the exact set and mode match is selected. Locked buttons
		// ignore it.
		foreach (var button in _buttons)
			button.Selected(button.levelSetName == levelSetName && button.levelMode == levelMode, withAnimation, showPositionAnimation);
	}
	
	public void SetButtonActive (string levelSetName, LevelMode levelMode, bool active)
	{
		var cachedButton = GetButton(levelSetName, levelMode);
		if (cachedButton != null)
			cachedButton.SetActive(active);
	}

	public void SetAllButtonsActive (bool active)
	{
		foreach (var button in _buttons)
			button.SetActive(active);
	}

	/// <summary>
	/// Linear search that returns the first match, or null.
	/// </summary>
	public LevelModeButton GetButton (string levelSetName, LevelMode levelMode)
	{
		foreach (var button in _buttons)
			if (button.levelSetName == levelSetName && button.levelMode == levelMode)
				return button;
		
		return null;
	}
	
	#region Events
	
	public void OnButtonUp (string levelSetName, LevelMode levelMode)
	{
		// With no mapMenu linked, the tap is dropped.
		if (mapMenu != null)
			mapMenu.OnLevelModeButtonUp(levelSetName, levelMode);
	}
	
	#endregion
}
