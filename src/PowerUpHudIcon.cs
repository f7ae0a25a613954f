/*
 * Base class for power-up HUD icons. Init names the game object, sets the icon sprite and stores
 * the controller that the subclasses later call back.
 */
using UnityEngine;

public class PowerUpHudIcon : MonoBehaviour
{
	protected bool _isActive = true;
	public bool isActive { get { return _isActive; } }

	protected PowerUpController controller;

	[SerializeField]
	protected SpriteRenderer icon;
	[System.NonSerialized]
	public bool liveWholeLevel = false;

	public virtual Vector3 size { get { return Vector3.zero; } }

	public void Init(string iconName, Sprite iconSprite, PowerUpController powerUpController)
	{
		this.name = iconName;
		icon.sprite = iconSprite;
		controller = powerUpController;
	}

	/// <summary>
	/// Subclasses override this to do their own work before the object is destroyed.
	/// </summary>
	public virtual void DestroyGameObject()
	{
		Destroy(gameObject);
	}
}
