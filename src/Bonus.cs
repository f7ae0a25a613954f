/*
 * A tappable bonus object that is launched into the scene, spins while it flies, and reports back
 * to its BonusController when it is touched or falls off screen. Throw places it, applies an
 * impulse, scales it in from 0.3 and picks a random spin; Update then rotates the model each frame
 * and checks whether it has dropped below the screen. A touch on this object freezes its physics,
 * plays a shrink sequence that ends in Discard, and calls OnBonusTouched; a miss calls
 * OnBonusMissed and then Discard. Discard only deactivates the object, so the controller can reuse
 * it after calling Reset.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using miraTo;

public class Bonus : MonoBehaviour
{
	private Renderer modelRenderer;
	private new Rigidbody rigidbody;
	private new Collider collider;

	/// <summary>
	/// The controller sets this from its interaction flag; On_TouchStart ignores touches while it
	/// is false.
	/// </summary>
	[NonSerialized]
	public bool isActive = true;

	private bool isSelected;
	private bool isBonusTouchTutorialEnabled;
	private bool isBonusTouchReminderEnabled;
	private Transform reminderHand;

	[Header("Settings")]
	public BonusType type;

	[Header("Rotation Animation")]
	public bool rotationAnimSwapXY;

	/// <summary>
	/// Per-axis ranges for the random spin in degrees per second; Throw gives the Y and Z results a
	/// random sign.
	/// </summary>
	public Vector3 minRotationSpeed = new Vector3(-25, 20, 20);
	public Vector3 maxRotationSpeed = new Vector3(-60, 50, 50);
	private Vector3 rotationSpeed = Vector3.zero;

	private Vector3 position;
	private Vector3 startRotation;

	[Header("Linked Objects")]
	public Transform model;

	public RingAnimation ringAnimation;
	/// <summary>
	/// A field initializer, so it reads the static camera once when the component is constructed
	/// and does not see later changes.
	/// </summary>
	private Camera cam = GameController.cameraPerspective;

	[NonSerialized]
	public BonusController controller;

	private void Awake()
	{
		modelRenderer = model.GetComponent<Renderer>();
		rigidbody = GetComponent<Rigidbody>();
		collider = GetComponent<Collider>();
		startRotation = model.localEulerAngles;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		// Selected bonuses are playing their exit animation, and tutorial bonuses are left alone,
		// so neither spins nor can be counted as missed.
		if (!isSelected && !isBonusTouchTutorialEnabled)
		{
			if (isBonusTouchReminderEnabled)
			{
				Vector3 velocity = rigidbody.velocity;
				// Reminder mode caps the fall at 3 units per second and eases x toward ±0.4 by
				// 1/20 of the gap per frame, e.g. vx 5 becomes 5 + (0.4 − 5)/20 = 4.77; z moves
				// 1/5 of the way toward 0.
				if (velocity.y < -3f)
				{
					velocity.x += ((velocity.x > 0 ? 1 : -1) * 0.4f - velocity.x) / 20f;
					velocity.y = -3;
					velocity.z += (0 - velocity.z) / 5f;
					rigidbody.velocity = velocity;
				}
				model.Rotate(rotationSpeed * deltaTime * 0.3f);

				if (reminderHand != null)
				{
					// Tilts the hand toward the screen centre: a bonus on the right (x > 0) gets
					// −35 degrees.
					float z = transform.position.x > 0 ? -35 : 35;
					reminderHand.localRotation = Quaternion.Euler(0, 0, z);
				}
			}
			else
			{
				model.Rotate(rotationSpeed * deltaTime);
			}

			position = transform.position;
			// Raises the test point by the model's world-space height, so the bonus counts as
			// missed only after that point passes below the bottom screen edge (screen y < 0).
			position.y += modelRenderer.bounds.size.y;
			Vector3 scrPos = cam.WorldToScreenPoint(position);
			if (scrPos.y < 0)
			{
				Missed();
			}
		}
	}

	public void Throw(Vector3 position, Vector3 force)
	{
		transform.position = position;
		rigidbody.AddForce(force, ForceMode.Impulse);

		// From tweens scale from 0.3 back to the current scale over 0.5 s; the game tween id
		// groups it with the other game tweens.
		HOTween.From(transform, 0.5f, new TweenParms()
			.IntId(Config.tweenIdGame)
			.Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f))
			.UpdateType(UpdateType.Update)
		);
		rotationSpeed.x = UnityEngine.Random.Range(minRotationSpeed.x, maxRotationSpeed.x);
		rotationSpeed.y = UnityEngine.Random.Range(minRotationSpeed.y, maxRotationSpeed.y) * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
		rotationSpeed.z = UnityEngine.Random.Range(minRotationSpeed.z, maxRotationSpeed.z) * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);

		if (rotationAnimSwapXY)
		{
			float swap = rotationSpeed.x;
			rotationSpeed.x = rotationSpeed.y;
			rotationSpeed.y = swap;
		}

		if (!isBonusTouchTutorialEnabled)
		{
			// Offsets the starting pose by the spin vector so throws begin at different angles;
			// tutorial bonuses keep their current pose.
			model.localEulerAngles = startRotation - rotationSpeed;
		}
	}

	public void BonusTouchTutorialEnabled()
	{
		isBonusTouchTutorialEnabled = true;
	}

	public void RemindBonusTouch()
	{
		isBonusTouchReminderEnabled = true;
		// Parented to the bonus so it follows it; Discard destroys it.
		reminderHand = Instantiate(controller.assetManager.GetGameObject("Bonus Reminder Hand")).transform;
		reminderHand.parent = transform;
		reminderHand.localPosition = Vector3.zero;
		reminderHand.localScale = Vector3.one;

		Animator reminderHandAnimator = reminderHand.GetComponent<Animator>();
		reminderHandAnimator.SetTrigger("Start");
	}

	void ShowSelectAnim()
	{
		// Two 0.04 s steps: scale up to 1.3 times, then down to zero; OnComplete then calls
		// Discard.
		var sequence = new Sequence(new SequenceParms()
			.IntId(Config.tweenIdGame)
			.OnComplete(Discard)
			.UpdateType(UpdateType.Update));
		sequence.Append(HOTween.To(transform, 0.04f, new TweenParms().Prop("localScale", transform.localScale * 1.3f)));
		sequence.Append(HOTween.To(transform, 0.04f, new TweenParms().Prop("localScale", Vector3.zero)));
		sequence.Play();

		GameObject particle = Instantiate(controller.assetManager.GetGameObject("Bonus Select Animation"));
		particle.transform.position = transform.position;
	}

	void Missed()
	{
		// The controller is told before the object is deactivated.
		controller.OnBonusMissed(this);
		Discard();
	}

	void Discard()
	{
		// A touched bonus is already kinematic with zero velocity, so the velocity is cleared only
		// for bodies still under physics.
		if (!rigidbody.isKinematic)
		{
			rigidbody.velocity = Vector3.zero;
		}
		// An inactive instance is what the controller's GetBonus looks for when reusing;
		// deactivation also triggers OnDisable, which unsubscribes.
		gameObject.SetActive(false);

		if (reminderHand != null)
		{
			Destroy(reminderHand.gameObject);
			reminderHand = null;
		}
	}

	public void DisableRingAnimation()
	{
		ringAnimation.Disable();
	}

	/// <summary>
	/// Called by the controller before a pooled instance is thrown again; undoes every change
	/// On_TouchStart makes.
	/// </summary>
	public void Reset()
	{
		isActive = true;
		isSelected = false;

		isBonusTouchTutorialEnabled = false;
		isBonusTouchReminderEnabled = false;

		collider.enabled = true;
		rigidbody.isKinematic = false;
		rigidbody.velocity = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	private void On_TouchStart(Gesture gesture)
	{
		// Every touch is sent to all subscribed bonuses, so each checks that the picked object is
		// its own.
		if (isActive && !isSelected && gesture.GetCurrentPickedObject() == gameObject)
		{
			isSelected = true;
			collider.enabled = false;
			rigidbody.velocity = Vector3.zero;
			rigidbody.isKinematic = true;

			ShowSelectAnim();
			controller.OnBonusTouched(this);
		}
	}

	/// <summary>
	/// Returns None when the name can't be parsed; Enum.Parse throws on null, empty or unknown
	/// names, and every exception is caught.
	/// </summary>
	public static BonusType GetType(string type)
	{
		BonusType result = BonusType.None;
		try
		{
			result = (BonusType)Enum.Parse(typeof(BonusType), type);
		}
		catch (Exception) { }
		return result;
	}

	#region Event Handling

	private void OnEnable()
	{
		SubscribeEvent();
	}

	private void OnDisable()
	{
		UnsubscribeEvent();
	}

	/// <summary>
	/// Removing a handler that is not subscribed has no effect, so unsubscribing here after
	/// OnDisable is harmless.
	/// </summary>
	private void OnDestroy()
	{
		UnsubscribeEvent();
	}

	protected virtual void SubscribeEvent()
	{
		EasyTouch.On_TouchStart += On_TouchStart;
		// A game reset hides every enabled bonus.
		EventManager.OnGameReset += Discard;
	}

	protected virtual void UnsubscribeEvent()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EventManager.OnGameReset -= Discard;
	}

	#endregion Event Handling
}
