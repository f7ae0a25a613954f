using UnityEngine;
using Ixtefen;

public class PowerUpHudCounter : PowerUpHudIcon
{
	public BuildCircleMesh circle;
	private int _count = 0;
	public int count
	{
		get { return _count; }
		set { SetCount(value, true); }
	}

	[SerializeField]
	private TMPro.TextMeshPro label;
	private Animator animator;

	private bool playQuickAppearAnimation;

	public override Vector3 size
	{
		get
		{
			float size = circle.innerRadius + circle.circleWidth;
			return new Vector3(size, size, 1);
		}
	}

	/// <summary>
	/// Inits the counter. Do not call directly. Use powerUpController.ShowPowerUpCounterInHud
	/// </summary>
	public void Init(string counterName, int count, Sprite iconSprite, PowerUpController powerUpController, bool quickAppearAnimation)
	{
		Init(counterName, iconSprite, powerUpController);
		this.playQuickAppearAnimation = quickAppearAnimation;
		// No animation here: the counter has not run Start yet and its Appear trigger should play
		// first.
		this.SetCount(count, false);
	}

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	private void Start()
	{
		animator.SetTrigger(this.playQuickAppearAnimation ? "QuickAppear" : "Appear");
	}

	private void SetCount(int newCount, bool withAnimation)
	{
		// Setting the same value again does nothing, so no Increase or Decrease trigger fires and
		// the label is not refitted.
		if (newCount == count) return;

		// Triggers are set only while the object is active; the count and label still change while
		// it is inactive.
		if (withAnimation && this.gameObject.activeSelf)
		{
			if (newCount > _count)
				animator.SetTrigger("Increase");
			else
				animator.SetTrigger("Decrease");
		}
		
		_count = newCount;
		// Counts above nine are shown as "+9", so the label never needs more than two characters
		// before it is fitted to width.
		label.text = _count > 9 ? "+9" : _count.ToString();
		Utils.FitTextToWidth(label, 0.21f);
	}

	/// <summary>
	/// Disapear powerup icon. Call only on this method for disapearing. Do not call Destroy directly.
	/// </summary>
	public void Disapear()
	{
		// Runs at most once; later calls return early because _isActive is cleared below.
		if (!_isActive) return;

		// An inactive object would never play the animation or raise its finish event, so it is
		// removed from the controller at once.
		if (gameObject.activeSelf)
			animator.SetTrigger("Disappear");
		else
			controller.RemoveCounter(this);

		_isActive = false;
	}

	/// <summary>
	/// Will be called via animation event.
	/// </summary>
	public void OnDisapearAnimDidFinish()
	{
		controller.RemoveCounter(this);
	}
}
