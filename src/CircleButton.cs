/*
 * A circular button with three behaviours chosen by type. Button acts as a plain Button, Switch
 * flips isOn on each touch release and shows offLabel while off, and Changer cycles the icon
 * through items. The item index starts at 0, and Awake draws that item's sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CircleButton : Button {
	
	[Serializable]
	public struct CircleButtonItem {
		public string name;
		public Sprite sprite;
		
		public CircleButtonItem(string aName, Sprite aSprite) {
			name = aName;
			sprite = aSprite;
		}
	}
	
	public enum CircleButtonType {
		Button,
		Switch,
		Changer
	}
	
	private int itemIndex = 0;
	
	[SerializeField]
	private CircleButtonType _type = CircleButtonType.Button;
	[SerializeField]
	private bool _isOn = true;
	
	public SpriteRenderer iconRenderer;
	public GameObject offLabel;
	public GameObject bg;
	
	public List<CircleButtonItem> items = new List<CircleButtonItem>();
	
	public CircleButtonType type
	{
		get { return this._type; }
		set { this.SetType(value); }
	}
	
	public bool isOn
	{
		get { return this._isOn; }
		set { this.SetOn(value); }
	}
	
	public string currentItemName {
		get {
			if(items.Count == 0) {
				return null;
			}
			
			return items[itemIndex].name;
		}
	}
	
	protected override void Awake () {
		base.Awake();
		SetCurrentSprite();
	}
	
	public void SetOn(bool on)
	{
		if (this._type != CircleButtonType.Switch) {
			return;
		}
		
		if (on == this._isOn) {
			return;
		}
		
		this._isOn = on;
		offLabel.SetActive(!on);
	}
	
	public void SetType(CircleButtonType type)
	{
		if (_type == type) {
			return;
		}
		
		// Leaving Switch first forces the button on, which hides offLabel. This must happen before
		// _type changes, because SetOn ignores calls unless the type is Switch.
		if (_type == CircleButtonType.Switch) {
			SetOn(true);
		}

		_type = type;
	}
	
	private void SelectNextItem()
	{
		// Wraps around: with 3 items, index 2 goes to 0. A Changer needs at least one item,
		// because the modulo by a zero count throws DivideByZeroException.
		SetItemIndex((itemIndex+1) % items.Count);
	}
	
	private void SetItemIndex(int index)
	{
		itemIndex = index;
		
		SetCurrentSprite();
	}
	
	public void SetSelectedItem(string name)
	{
		int index = FindItemIndex(name);
		if (index == -1) {
			return;
		}
		
		SetItemIndex(index);
	}
	
	private int FindItemIndex(string name)
	{
		if (string.IsNullOrEmpty(name)) {
			return -1;
		}
		
		for(int i = 0; i < items.Count; ++i) {
			// The first match wins for duplicate names, and a null or empty name never matches.
			if (items[i].name == name) {
				return i;
			}
		}
		
		return -1;
	}
	
	private void SetCurrentSprite()
	{
		if (items.Count == 0) {
			return;
		}

		iconRenderer.sprite = items[itemIndex].sprite;
	}
	
	protected override void OnButtonUp(bool byTouch) {
		base.OnButtonUp(byTouch);
		
		if (byTouch)
		{
			if (_type == CircleButtonType.Switch) {
				SetOn(!_isOn);
			} else if (_type == CircleButtonType.Changer) {
				SelectNextItem();
			}
		}
	}
	
	/// <summary>
	/// Measures the bg sprite rather than a SpriteRenderer on this object.
	/// </summary>
	public override Vector3 size {
		get {
			return bg.GetComponent<SpriteRenderer>().bounds.size;
		}
	}
}
