/*
 * Moves a pod obstacle along an optional path and can draw an electricity beam from it to another
 * pod picked by id. Init sets the id, colour, sound and motion, and SetElectricity then creates
 * the beam and sets its timing. Each logic update finds the child pod in the controller's
 * electricPods list. It then runs either a one-off start delay or a repeating on/off cycle, and
 * stretches the beam between the two pods. A retain counter, raised by this pod's own beam and by
 * beams from parent pods, decides whether the particle animation plays. Kick, Detach and OnDestroy
 * tear the beam down and cut every parent link that points at this pod.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElectricPod : MoveableObject 
{
	#region Variables
	#region Public
	public enum ElectricPodStatus { Normal, Kicked }

	[Header("Linked Objects")]
	public ParticleSystem electricityAnim;

	[Header("Prefabs")]
	public GameObject electricityPrefab;

	/// <summary>
	/// Circle radius used when testing the pod against the boundary shape in
	/// GetBoundaryShapeIntersectionVector.
	/// </summary>
	public static readonly float radius = 0.15f;

	public int id { get { return this._id; } }
	public int childPodId { get { return this._childPodId; } }
	public PodElectricity electricity { get { return this._electricity; } }
	public bool isElectricityOn { get { return this._isElectricityOn; } }

	public Vector3[] electriciyPoints { get { return this._electricity.points; } }
	#endregion


	#region Private
	private int _id = -1;
	private ElectricPodStatus _status;

	// Electricity
	private int _childPodId = -1;
	private ElectricPod _childPod;

	private bool _isElectricityEnabled;
	private bool _isElectricityOn;
	private float _electricityLoopDelay;
	private float _electricityDurationOn;
	private float _electricityDurationOff;

	/// <summary>
	/// Rises or falls by one each time this pod's beam changes state or a parent pod reports its
	/// beam on or off, and the animation plays while it is above zero. Example: own beam on (1)
	/// plus one parent on (2); the parent turns off (1), so the animation keeps playing.
	/// </summary>
	private int _electricityRetainCount;
	/// <summary>
	/// Set once the child has been sent an "on" message, and only after that are "off" messages
	/// forwarded, so the child never gets a decrement before its increment.
	/// </summary>
	private bool childOnTriggerFired = false;
	
	/// <summary>
	/// Seconds spent in the current on or off phase, reset to zero on every switch.
	/// </summary>
	private float durationTrackTime;
	private PodElectricity _electricity;

	// Sound Manager
	private GameSoundManager _gameSoundManager;
	#endregion
	#endregion





	// ** Methods: Init
	#region Methods
	public void Init(int id, int color, GameController controller, BoundaryShape shape, Transform parent, Vector2 position, PathData pathData = null)
	{
		_status = ElectricPodStatus.Normal;

		this._id = id;

        // The pod counts as moving only when it has a path with at least one point.
        this._isMoving = (pathData != null && pathData.points != null && pathData.points.Count > 0);

        SetColor(color);

		// With no controller there is no sound manager, so SetElectiricity skips its sound calls.
		if (controller != null)
		{
			_gameSoundManager = controller.soundManager;
			_gameSoundManager.EnablePodElectricitySound();
		}

		// Passes zero for both floats and no rotation, so the pod follows its path without
		// turning.
		Init(controller, shape, parent, position, 0f, 0f, MoveableRotateType.DoNotRotate, pathData);
	}

	void SetColor(int color)
	{
		// Colours the second material of the first part; colour codes other than 0, 1 and 2 leave
		// it unchanged.
		Material mat = _parts[0].GetComponent<MeshRenderer>().materials[1];

		if (color == 0)
		{
			// Red
			mat.color = new Color(0.658f, 0.0745f, 0.0784f);
		}
		else if (color == 1)
		{
			// Blue
			mat.color = new Color(0.0705f, 0.317f, 0.603f);
		}
		else if (color == 2)
		{
			// Green
			mat.color = new Color(0.207f, 0.564f, 0.0313f);
		}
	}



	public void SetElectricity(int childPodId, bool onAtStart, float loopDelay, float onDuration, float offDuration)
	{
		this._childPodId = childPodId;
		// A negative child id turns electricity off for this pod, and then no beam object is
		// created.
		this._isElectricityEnabled = childPodId >= 0;

		if (this._isElectricityEnabled)
		{
			// Init electricity
			this._electricity = Instantiate(electricityPrefab).GetComponent<PodElectricity>();
			// Places the beam under the pod's parent at the pod's local z minus MAX_DELTA.
			this._electricity.Init(this, transform.parent, transform.localPosition.z - MAX_DELTA);
		}

		// Force remove
		SetElectiricity(loopDelay <= 0 && this._isElectricityEnabled);


		this._electricityLoopDelay = loopDelay;
		this._electricityDurationOn = onDuration;
		this._electricityDurationOff = offDuration;


		if (this._isElectricityEnabled)
		{
			// The beam starts on when onAtStart is set or there is no delay. With a positive delay
			// and onAtStart false it stays off until the delay runs out, and UpdateLogic then
			// flips it.
			SetElectiricity( ((onAtStart || loopDelay <= 0) && this._isElectricityEnabled));
		}

		this.durationTrackTime = 0f;
	}
	#endregion





	// ** Methods: MonoBehaviors && update
	// ================================================
	#region Methods: Update Logic
	protected override void UpdateLogic(float delta)
	{
		base.UpdateLogic(delta);

		if (_isElectricityEnabled)
		{
			// try connecting to the child pod
			if (_childPod == null)
			{
				// The child is looked up only once; if no pod with that id exists, electricity is
				// switched off and stays disabled.
				if (!ConnectPod(_childPodId))
				{
					SetElectiricity(false);
					_isElectricityEnabled = false;
					return;
				}
			}


			// Once the start delay is used up, the on/off cycle takes over.
			if (_electricityLoopDelay <= 0f)
			{
				// If both durations are zero, the beam keeps whatever state it has. Example with
				// on=2 and off=1: the beam goes off once more than 2 s have built up, then back on
				// after more than 1 s off.
				if (_electricityDurationOn > 0 || _electricityDurationOff > 0)
				{
					if (_isElectricityOn)
					{
						durationTrackTime += delta;
						if (durationTrackTime > _electricityDurationOn)
						{
							SetElectiricity(false);
							durationTrackTime = 0f;
						}
					}
					else
					{
						durationTrackTime += delta;
						if (durationTrackTime > _electricityDurationOff)
						{
							SetElectiricity(true);
							durationTrackTime = 0f;
						}
					}					
				}
			}
			else
			{
				// The delay counts down until it reaches zero or below, the state flips once, and
				// later frames run the cycle branch instead.
				_electricityLoopDelay -= delta;

				if (_electricityLoopDelay <= 0)
				{					
					SetElectiricity(!_isElectricityOn);
					durationTrackTime = 0f;
				}
			}


			if (_isElectricityOn)
			{
				// While the beam is on, its ends follow both pods' world positions every frame;
				// SetPoints takes Vector2, so z is dropped.
				_electricity.SetPoints(transform.position, _childPod.transform.position);
			}
		}
	}
	#endregion



	// ** Methods (Protected)
	//===========================================
	protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
	{
		Vector2 vector = Vector2.zero;
		float dis = 0;
		// Tests a circle of the pod's radius against the boundary outline and returns only the
		// vector; the distance is discarded.
		miraTo.Math.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, ElectricPod.radius, ref dis, ref vector);

		return vector;
	}
	//===========================================





	// ** Methods: Pod Electricity
	// ================================================
	private bool ConnectPod(int podId)
	{
		_childPod = FindPod(podId);
		// Pushes the current beam state to the newly found child. That call does nothing when the
		// child is null.
		SetChildElectricityStatus(_isElectricityOn);

		return _childPod != null;
	}
	/// <summary>
	/// Returns the first pod in the list whose id matches, or null if the list is null or nothing
	/// matches.
	/// </summary>
	private ElectricPod FindPod(int id)
	{
		List<ElectricPod> pods = _gameController.electricPods;
		if (pods != null)
		{
			foreach (ElectricPod pod in pods)
			{
				if (pod.id == id) return pod;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Called by RemoveAllConnections on every pod that points at a pod being removed.
	/// </summary>
	public void DetachFromChildPod()
	{
		// Already independant
		if (_childPod == null) return;


		SetElectiricity(false);
		_isElectricityEnabled = false;
		_childPod = null;
	}

	/// <summary>
	/// Notifications from a parent only move the counter; they do not touch this pod's own beam.
	/// </summary>
	public void OnMasterElectricityStatusChanged(bool status)
	{
		_electricityRetainCount += status ? 1 : -1;

		UpdateElectricityAnimStatus();
	}

	#region Electricity
	private void SetElectiricity(bool status)
	{
		// Returns early on an unchanged state, so the counter moves only on real changes and stays
		// balanced.
		if (_isElectricityOn == status) return;

		_isElectricityOn = status;
		_electricityRetainCount += status ? 1 : -1;

		UpdateElectricityAnimStatus();
		SetChildElectricityStatus(status);


		if (_electricity != null)
		{
			_electricity.SetActive(status);
		}

		if (_gameSoundManager != null)
		{
			if (status) 
			{
				_gameSoundManager.OnPodElectricityStart();
			}
			else
			{
				_gameSoundManager.OnPodElectricityStop();
			}
		}
	}

	private void SetChildElectricityStatus(bool status)
	{
		// Uses Unity's object truth test, so a destroyed child counts as absent.
		if (_childPod)
		{
			// Already fired once?
			if (childOnTriggerFired || status)
			{
				// alwayes enable it, never disable
				if (status)
				{
					childOnTriggerFired = true;
				}

				_childPod.OnMasterElectricityStatusChanged(status);
			}
		}
	}


	/// <summary>
	/// KillElectricity can run more than once, because SetElectiricity returns early when off and
	/// the beam reference is cleared after Kill.
	/// </summary>
	private void KillElectricity()
	{
		SetElectiricity(false);

		if (_electricity != null)
		{
			_electricity.Kill();
			_electricity = null;
		}

		_isElectricityEnabled = false;
	}
	#endregion


	#region Pod Detaching
	/// <summary>
	/// Remove all conections to this object (including parent pod connections)
	/// Used on Kick or Destroy
	/// </summary>
	private void RemoveAllConnections()
	{
		// Detach all parents
		foreach (ElectricPod pod in _gameController.electricPods)
		{
			// Every pod whose child id equals this pod's id drops its link and switches its own
			// beam off.
			if (pod.childPodId == _id)
			{
				pod.DetachFromChildPod();
			}
		}
	}
	#endregion
	// ================================================





	// ** ANIMATION
	// ================================================
	#region Animation 
	private void UpdateElectricityAnimStatus()
	{
		// Play and Stop pass true, so child particle systems follow as well.
		if (_electricityRetainCount > 0)
		{
			electricityAnim.Play(true);
		}
		else
		{
			electricityAnim.Stop(true);
		}
	}
	#endregion




	// ** KICK
	// ================================================
	#region Kick
	public virtual void Kick(Vector3 force, Vector3 torque)
	{
		// A pod can be kicked only once; later calls return at once.
		if (_status == ElectricPodStatus.Kicked) return;

		_status = ElectricPodStatus.Kicked;

		Detach();

		// Hide the shadow
		if (shadow != null) shadow.SetActive(false);
		// Turning the component off stops its Unity update calls after the kick.
		enabled = false;

		GameObject model = null;
		GameObject part = null;

		{
			Vector3 temp, temp2;
			// Index 0 throws the pod's own game object with the exact force and torque. Every
			// other part is thrown on its own with force and torque scaled by a random factor
			// between 1 and 1.25.
			for (int i = 0; i < parts.Length; i++)
			{
				model = parts[i];
				if (i > 0)
				{
					part = model;
					temp = force * Random.Range(1f, 1.25f);
					temp2 = torque * Random.Range(1f, 1.25f);
				}
				else
				{
					part = base.gameObject;
					temp = force;
					temp2 = torque;
				}				


				// Unlink from parent
				part.transform.parent = null;

				// Add a rigidbody
				Rigidbody rigidbody = part.GetComponent<Rigidbody>();
				if (rigidbody == null)
				{
					// Reuses an existing rigidbody and adds one only if missing, so the impulse
					// always has a body to act on.
					rigidbody = part.AddComponent<Rigidbody>();
				}

				rigidbody.AddForce(temp, ForceMode.Impulse);
				rigidbody.AddTorque(temp2, ForceMode.Impulse);

				// Add a remover in order to tell when the rock goes off the screen
				Remover r = part.AddComponent<Remover>();
				// The remover is given parts[i] as its model, including for the root object.
				r.model = model;
			}
		}
	}
	#endregion



	// ================================================
	#region Detach
	public void Detach()
	{
		// Stops path motion before the beam and links are removed and the controller detaches the
		// pod.
		_isMoving = false;


		// Kill Electricity
		KillElectricity();


		// Remove all connections
		RemoveAllConnections();




		// ** Detach main controller object **
		_gameController.DetachObject(this);
	}
	#endregion
	// ================================================



	protected void OnDestroy()
	{
		// Repeats the teardown in case the pod is destroyed without being detached; both steps can
		// safely run again.
		KillElectricity();
		RemoveAllConnections();
	}
}
