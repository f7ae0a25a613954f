/*
 * A checkbox button that flips its checked state on each completed touch release and shows or
 * hides a check icon to match; it can also switch both sprites between a stencil material and a
 * default material.
 */
using UnityEngine;

public class Checkbox : Button {
	[SerializeField]
	private	bool		_isChecked;
	
	[SerializeField]
	private bool		_useStencilBuffer;
	
	[SerializeField]
	private	SpriteRenderer	checkIconRenderer;
	
	[SerializeField]
	private	SpriteRenderer	bgRenderer;
	
	public bool isChecked {
		get { return _isChecked; }
		set { SetChecked(value); }
	}
	
	public bool useStencilBuffer {
		get { return _useStencilBuffer; }
		set { SetUseStencilBuffer(value); }
	}
	
	private void SetChecked(bool isChecked) {
		if (isChecked == _isChecked) {
			return;
		}
		
		_isChecked = isChecked;
		
		checkIconRenderer.gameObject.SetActive(isChecked);
	}
	
	private void SetUseStencilBuffer(bool use)
	{
		if (_useStencilBuffer == use) {
			return;
		}
		
		_useStencilBuffer = use;
		
		var assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
		Material material = _useStencilBuffer ? 
			assetManager.GetMaterial("SpriteStencil") : 
			assetManager.GetMaterial("SpriteDefault");
		checkIconRenderer.material = bgRenderer.material = material;
	}
	
	/// <summary>
	/// The base runs first for sound and scale. Toggling only when byTouch is true keeps SetActive
	/// and Release, which pass false, from changing the value.
	/// </summary>
	protected override void OnButtonUp(bool byTouch) {
		base.OnButtonUp(byTouch);
		if (byTouch) {
			SetChecked(!_isChecked);
		}
	}
}
