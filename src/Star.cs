/*
 * Base star built on MoveableObject. Each update moves it in five sub-steps, either along a path
 * or freely; in free movement a circle of radius _radius collides with the boundary shape and,
 * optionally, with the controller's iron edges and obstacles. It also holds the star's status and
 * the actions that change it: freezing inside an ice block, converting to another type, kicking
 * apart into physics pieces, exploding and detaching, which notifies add-ons. Init supplies the
 * edge and obstacle lists that free movement reads.
 */
using UnityEngine;
using Holoville.HOTween;
using Vectrosity;
using System.Collections.Generic;

public class Star : MoveableObject {
	/// <summary>
	/// Each update is split into this many equal sub-steps, so every collision test covers only a
	/// short move: a delta of 0.02 gives five sub-steps of 0.004.
	/// </summary>
	protected const int COLLIDE_ITERATION = 5;

	protected StarType _type = StarType.Standard;
	//--------------

	protected StarStatus _coreStatus;
	//--------------

	protected float _scale = 1f;
	protected float _radius;
	//--------------

	private List<StarAddOn> addOns = null;
	//--------------

	protected new Animation animation;
	/// <summary>
	/// Model scale of part 0 taken in Awake. SetScale always multiplies this base, so scales
	/// replace rather than compound: 0.8 then 0.9 leaves 0.9 times the original.
	/// </summary>
	protected Vector3 _originalModelScale;
	//--------------

	protected bool _isDetached;
	private bool _isDebugMode;
	private VectorLine _debugCircle;
	private List<IronEdge> ironEdges;
	private List<Obstacle> obstacles;
	//============================
	
	[SerializeField]
	[Header("Star Settings")]
	protected MoveableRotateType rotateType;
	[Space(10f)]
	[SerializeField]
	protected bool _sliceable;
	[SerializeField]
	protected bool _explodable = true;
	[SerializeField]
	protected bool _freezable = true;
	[SerializeField]
	protected bool _changableToBamboo = true;
	[SerializeField]
	protected bool _collidableWithObstacle = true;
	//--------------
	
	[Space(10f)]
	[SerializeField]
	protected Vector3 _iceBlockSize = Vector3.one;
	[SerializeField]
	protected Vector3 _iceBlockOffset = Vector3.zero;
	
	[SerializeField]
	[Header("Star Animations")]
	protected AnimationClip changeInAnim;
	[SerializeField]
	protected AnimationClip changeOutAnim;

	public Star() {
	}

	#region Properties
	
	public StarType type { get { return _type; } }
	public StarStatus coreStatus { get { return _coreStatus; } }

	public float radius { get { return _radius; } }
	public virtual float radiusForSlice { get { return _radius; } }
	
	public bool sliceable { get { return _sliceable; } }
	public bool explodable { get { return _explodable; } }
	public bool freezable { get { return _freezable; } }
	public bool changableToBamboo { get { return _changableToBamboo; } }
	public bool collidableWithObstacle { get { return _collidableWithObstacle; } }
	
	public bool isDetached { get { return _isDetached; } }

	public bool isDebugMode {
		get { return _isDebugMode; }
		set { DebugMode(value); }
	}

	#endregion

	#region Virtual Methods

	protected override void Awake() {
		base.Awake();

		animation = GetComponent<Animation>();
		_originalModelScale = _parts[0].transform.localScale;
	}

	/// <summary>
	/// Passes 0f and the serialized rotateType to the base Init, then applies scale and keeps the
	/// controller's iron edge and obstacle lists for collision. With changing set, it starts the
	/// change-out animation.
	/// </summary>
	public virtual void Init(GameController controller, BoundaryShape shape, Transform parent,
	                         Vector2 position, float velocityAngle, PathData pathData,
	                         bool changing, float scale) {
		Init(controller, shape, parent, position, velocityAngle, 0f, rotateType, pathData);

		SetScale(scale);

		ironEdges = controller.ironEdges;
		obstacles = controller.obstacles;
		
		if (changing) {
			PlayChangeOutAnim ();
		}
	}

	public virtual void SetScale(float scale) {
		// Equal scales return early. Because _scale starts at 1, an Init with scale 1 leaves the
		// model, shadow and sizes untouched.
		if (_scale == scale) { return; }

		_scale = scale;
		//--------

		_parts[0].transform.localScale = _originalModelScale * scale;

		//--------
		if (shadow != null) {
			shadow.transform.localScale = new Vector3(shadowScale * scale, shadowScale * scale, 1f);
		}
		
		UpdateSizes();
	}

	protected override void UpdateLogic (float delta) {
		// A stopped star, including any detached one, skips movement entirely.
		if (!_isMoving) { return; }
		float dt = delta / COLLIDE_ITERATION;

		if (path != null) {
			for (int i = 1; i <= COLLIDE_ITERATION; ++i) {
				UpdatePositionByPath(dt, false);
			}
		} else {
			// Rotation is advanced once with the full delta; only position and velocity are
			// sub-stepped.
			UpdateFreeMovementRotation(delta);
			bool _isCollideEdge;
			
			for (int i = 1; i <= COLLIDE_ITERATION; ++i) {
				// Each sub-step reads _position and _velocity and writes them back through the out
				// parameters, so the five steps chain. Only the last one lets an obstacle push
				// trigger a second shape check, and the edge flag is discarded.
				GetFreeMovementPositionAndVelocity(dt, i == COLLIDE_ITERATION,
				                                   out _position, out _velocity, out _isCollideEdge);
			}
		}
	}

	public void GetFreeMovementPositionAndVelocity(float delta, bool overrideShapeCollision,
	                                               out Vector3 newPosition, out Vector3 newVelocity, out bool isCollideEdge) {
		Vector3 pos = new Vector3(_position.x + _velocity.x * delta,
			_position.y + _velocity.y * delta,
			_position.z);

		bool isShapeCollided = false;
		bool isObstacleCollided = false;
		
		isShapeCollided = CollideWithShape(pos, out newPosition, out newVelocity);

		// An obstacle hit replaces the position and velocity from the shape check. The shape is
		// tested again on that corrected position only when overrideShapeCollision is set.
		if (_collidableWithObstacle) {
			bool isObstacleHit = CollideWithObstacle(newPosition, out newPosition, out newVelocity);
			if (isObstacleHit && overrideShapeCollision) {
				isObstacleCollided = CollideWithShape(newPosition, out newPosition, out newVelocity);
			}
		}
		
		// Only shape hits count here: an obstacle hit alone leaves isCollideEdge false, unless the
		// shape recheck after it also reports a collision.
		isCollideEdge = isShapeCollided || isObstacleCollided;
	}

	private bool CollideWithObstacle(Vector3 position, out Vector3 newPosition, out Vector3 newVelocity) {
		newPosition = position;
		
		//--get intersection
		Vector2 intersVector = GetObstacleIntersectionVector(position);
		
		// Any nonzero vector means overlap: the star is moved back by the full vector, and its
		// velocity is reflected through ReflectVector against the vector's perpendicular.
		if (intersVector.x != 0f || intersVector.y != 0f) {
			newPosition.x -= intersVector.x;
			newPosition.y -= intersVector.y;
			newVelocity = miraTo.Math.ReflectVector(_velocity, miraTo.Math.GetVectorPerpendicular(intersVector));
			
			return true;
		} else {
			newPosition.x = position.x;
			newPosition.y = position.y;
			newVelocity = _velocity;

			return false;
		}
	}

	protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle) {
		Vector2 intersVector = Vector2.zero;
		float intersDistance = 0f;
		
		miraTo.Math.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true,
			position, _radius, ref intersDistance, ref intersVector);
		
		return intersVector;
	}
	
	protected Vector2 GetObstacleIntersectionVector(Vector2 position) {
		Vector2 intersVector = Vector2.zero;
		float intersDistance = 0f;
		
		// The same intersDistance and intersVector are passed by reference to every call, so the
		// returned vector comes from all flagged iron edges and obstacles together rather than
		// from only the last one tested.
		foreach (IronEdge ie in ironEdges) {
			if (ie.obstacleForObject) {
				miraTo.Math.CircleSegmentIntersectionVector(ie.shape.shapePoints, false,
					position, _radius, ref intersDistance, ref intersVector);
			}
		}
		
		foreach (Obstacle obs in obstacles) {
			if (obs.obstacleForObject) {
				miraTo.Math.CircleSegmentIntersectionVector(obs.shape.shapePoints, false,
					position, _radius, ref intersDistance, ref intersVector);
			}
		}
		
		return intersVector;
	}

	#endregion

	#region Public Methods

	public virtual void Explode() {
		// Spawns the explosion effect in the boundary's fx container at the star's position with a
		// random spin, and hands it this star. It then shakes the game, plays the sound and
		// detaches; the star itself is not removed here.
		GameObject explosionObject = _gameController.assetManager.GetGameObject("Star Explosion");
		GameObject exp = Object.Instantiate(explosionObject);
		//--------
		
		Transform expTransform = exp.transform;
		expTransform.parent = _boundaryShape.fxContainer;
		expTransform.localPosition = position;
		expTransform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
		//--------
		
		StarExplosionHelper helper = exp.GetComponent<StarExplosionHelper>();
		helper.star = this;
		
		//------------
		_gameController.Shake(0.125f, 0.75f, true);
		
		//------------
		_soundManager.Play("Star Explode");
	
		Detach();
	}

	public virtual void Freeze() {
		Freeze(Random.Range(10f, 20f));
	}

	public virtual void Freeze(float duration) {
		// Only a Normal star can freeze; frozen, kicked or changing stars ignore the call.
		if (_coreStatus != StarStatus.Normal) { return; }

		_coreStatus = StarStatus.Freezed;

		GameObject iceBlockObject = Object.Instantiate(_gameController.assetManager.GetGameObject("Ice Block"));
		PowerUpIceBlock block = iceBlockObject.GetComponent<PowerUpIceBlock>();
		// Ice block offset and size follow the star's scale: at scale 0.8 the block is 0.8 times
		// the serialized size.
		block.Init(this, duration, _iceBlockOffset * _scale, _iceBlockSize * _scale);

		if (shadow != null) {
			shadow.SetActive(false);
		}
	}

	public virtual void OnFreezeDidFinish() {
		if (_coreStatus != StarStatus.Freezed) { return; }

		_coreStatus = StarStatus.Normal;

		if (shadow != null) {
			shadow.SetActive(true);
		}
	}
	
	public virtual void ChangeTo(StarType type) {
		if (_type == type || _coreStatus == StarStatus.Changing) { return; }

		Transform bgAnimTransform = Object.Instantiate(_gameController.assetManager.GetGameObject("Bamboo Bonus Anim")).transform;
		bgAnimTransform.parent = _boundaryShape.fxContainer;
		bgAnimTransform.localPosition = new Vector3(_position.x, _position.y, _position.z - 0.1f);
		bgAnimTransform.localRotation = Quaternion.identity;

		float velocityAngle = Mathf.Atan2(_velocity.y, _velocity.x) * Mathf.Rad2Deg;
		// Passing changing as true makes the new star's Init start its change-out animation.
		Star newStar = _gameController.AddStar(type, _position, velocityAngle, null, true, 1f);
		// Replacement scale is the radius ratio clamped to 0.725–1. A star of radius 0.6 becoming
		// one of radius 1 gets 0.725, while a larger old star still yields 1.
		newStar.SetScale(Mathf.Clamp(_radius / newStar.radius, 0.725f, 1f));
		_gameController.RemoveStar(this);

		_soundManager.Play("Star Bamboo Convert");
	}

	private void PlayChangeOutAnim() {
		if (_coreStatus != StarStatus.Normal) { return; }
		
		_coreStatus = StarStatus.Changing;

		// The inner speed factor is zeroed before _SetInnerSpeedFactor(1f, 2f) is applied, and the
		// whole object is set to half scale while changeOutAnim plays.
		_innerSpeedFactor = 0f;
		_SetInnerSpeedFactor(1f, 2f);

		transform.localScale = Vector3.one * 0.5f;
		animation.Play(changeOutAnim.name);
	}
	
	public void OnChangeOutAnimDidFinish() {
		_coreStatus = StarStatus.Normal;
	}

	public virtual void SetColor(Color color, float time) {
		foreach (GameObject go in _parts) {
			HOTween.To(go.GetComponent<Renderer>().material, time,
				new TweenParms().IntId(miraTo.Config.tweenIdGame)
				.Prop("color",color)
				.UpdateType(UpdateType.Update));
		}
	}
	
	public virtual void Kick(Vector3 force, Vector3 torque) {
		// A kick applies only once. Detach runs first, so the star is detached before its pieces
		// are released.
		if (_coreStatus == StarStatus.Kicked) { return; }
		_coreStatus = StarStatus.Kicked;
		//-----
		
		Detach();

		if (shadow != null) {
			shadow.SetActive(false);
		}
		
		GameObject part = null;
		GameObject detachedPart = null;
		
		for (int i = 0; i < _parts.Length; ++i) {
			part = _parts[i];
			Vector3 partForce;
			Vector3 partTorque;
			
			// Part 0 moves with the star's own GameObject and gets the exact force and torque;
			// every other part is released on its own with 1 to 1.25 times them.
			if (i > 0) {
				detachedPart = part;
				
				partForce = force * Random.Range(1f, 1.25f);
				partTorque = torque * Random.Range(1f, 1.25f);
			} else {
				detachedPart = this.gameObject;
				partForce = force;
				partTorque = torque;
			}
			
			//--------
			detachedPart.transform.parent = null;
			
			//--------
			Rigidbody rigidBody = detachedPart.GetComponent<Rigidbody>();
			if (rigidBody == null) {
				rigidBody = detachedPart.AddComponent<Rigidbody>();
			}
			rigidBody.AddForce(partForce, ForceMode.Impulse);
			rigidBody.AddTorque(partTorque, ForceMode.Impulse);
			
			//--------
			Remover remover = detachedPart.AddComponent<Remover>();
			remover.model = part;
		}
		
		enabled = false;
	}
	
	public virtual void Detach() {
		if (_isDetached) { return; }
		//-----
		
		_isDetached = true;
		_isMoving = false;

		_gameController.DetachObject(this);

		if (addOns != null) {
			addOns.ForEach((a) => a.OnStarDetached());
		}
	}

	public void AddAddOn(StarAddOn addOn) {
		if (addOns == null) {
			addOns = new List<StarAddOn>();
		}

		addOns.Add(addOn);
	}
	
	public void RemoveAddOn(StarAddOn addOn) {
		addOns.Remove(addOn);
	}
	
	public override void UpdateSizes() {
		base.UpdateSizes();

		// Radius is half the larger side of the size: a size of 2 by 3 gives 1.5.
		Vector2 size = (_size / 2f);
		_radius = size.x < size.y ? size.y : size.x;
		
		if (_isDebugMode) {
			RemoveDebugCircle();
			DrawDebugCircle(_radius);
		}
	}

	public void DebugMode(bool enable) {
		if (_isDebugMode == enable) { return; }
		//-------------

		if (enable) {
			DrawDebugCircle(_radius);
		} else {
			RemoveDebugCircle();
		}
		
		_isDebugMode = enable;
	}

	private void DrawDebugCircle(float radius) {
		// An unparented star, such as one kicked apart, draws nothing.
		if (transform.parent == null) { return; }

		if (_debugCircle == null) {
			_debugCircle = new VectorLine("_debug", new Vector3[24], Color.green, null, 1f, LineType.Continuous);
			Transform vt = _debugCircle.vectorObject.transform;
			vt.parent = transform;
			_debugCircle.layer = gameObject.layer;

			//--mark center
			VectorLine centerLine = new VectorLine("_debug_center", new Vector3[9], Color.red, null, 3f, LineType.Continuous);
			centerLine.vectorObject.transform.parent = vt;
			centerLine.layer = _debugCircle.layer;
			centerLine.MakeCircle(position, 0.03f);
			centerLine.Draw3DAuto();
		}

		Vector3 s = transform.localScale;
		// The drawn radius is scaled by the mean of the x and y local scale: radius 1 at scale
		// (0.5, 0.5) draws 0.5.
		_debugCircle.MakeCircle(position, radius * ((s.x + s.y) * 0.5f));
		_debugCircle.Draw3DAuto();
	}
	
	private void RemoveDebugCircle() {
		if (_debugCircle != null) {
			Object.Destroy(_debugCircle.vectorObject);
		}
		
		_debugCircle = null;
	}
	#endregion

	#region Enums

	public enum StarStatus {
		Normal, Freezed, Kicked, Changing
	}

	#endregion
}
