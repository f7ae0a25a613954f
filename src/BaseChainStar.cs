/*
 * Links stars into a chain through mother and child references. The head has no mother and moves
 * by the base star logic, while each linked star is steered toward its mother and pulled back when
 * it strays past its maximum distance. Explode, ChangeTo and Freeze travel down the chain to the
 * last star. Kick passes a jittered copy down the chain. Detaching or destroying a star clears the
 * link on both sides.
 */
using UnityEngine;

public class BaseChainStar : Star
{

	protected BaseChainStar mother;
	protected BaseChainStar child;
	
	protected float maxDistance;
	private const float friction = 0.95f;
	private const float insideFriction = 0.9f;
	
	protected override void Awake() {
		base.Awake();
	}
	
	/// <summary>
	/// maxDistanceFromMother is the slack a link gets before the mother starts pulling it back.
	/// </summary>
	public virtual void InitChild(BaseChainStar aMother, BaseChainStar aChild, 
	                              float maxDistanceFromMother) {
		mother = aMother;
		child = aChild;
		maxDistance = maxDistanceFromMother;
	}
	
	protected override void UpdateLogic (float delta) {
		if (!_isMoving) return;
		
		// Only a star without a mother uses the base movement; every linked star follows its
		// mother instead.
		if (mother == null) {
			base.UpdateLogic(delta);
		} else {
			UpdateChildLogic(delta);
		}
	}
	
	protected void UpdateChildLogic (float delta) {
		Vector3 motherPosition = mother.position;
		
		float distance = Vector3.Distance(motherPosition, _position);
		// At or past the limit, any velocity part pointing away from the mother is removed,
		// leaving only the sideways part, before friction applies.
		if (distance >= maxDistance) {
			Vector3 direction = (motherPosition - _position);
			Vector3 projection = direction *
			Vector3.Dot(direction, _velocity) /
			Vector3.SqrMagnitude(direction);
			
			if (Vector3.Dot(projection, direction) < 0) {
				_velocity = _velocity - projection;
			}

			_velocity *= friction;

			// The pull grows with the overshoot and is capped at 2. For example, max 0.6 and
			// distance 0.9 give 1 + 0.3/0.6 = 1.5.
			float power = Mathf.Min(1f + (distance - maxDistance) / maxDistance, 2f);
			Vector3 newVelo = _velocity + (motherPosition - _position) * power;
			// The new velocity points mostly toward the mother but always takes the mother's
			// speed, so a mother at rest stops the link.
			_velocity = newVelo / Vector3.Magnitude(newVelo) * Vector3.Magnitude(mother.velocity);

		} else if (distance < maxDistance * 0.5f) {
			_velocity *= insideFriction;
		} else {
			_velocity *= friction;
		}
		
		// Movement runs in five substeps of delta/5, and the flag passed in is true only on the
		// fifth.
		float fi_delta = delta / 5f;
		bool j;
		for (int i = 1; i <= 5; i++)
		{
			GetFreeMovementPositionAndVelocity(fi_delta, (i == 5), 
					out _position, out _velocity, out j);
		}
		
		// forcing to follow mother
		distance = Vector3.Distance(motherPosition, _position);
		if (distance > maxDistance) {
			// This moves a fraction of the gap equal to the overshoot rather than clamping. With
			// distance 0.8 and max 0.6, the star moves 20% closer, ending 0.64 away.
			_position += (motherPosition - _position) * (distance - maxDistance);
		}
		
		// Spin scales with speed relative to _speed and reaches its full rate at half of it. At a
		// quarter of _speed the star spins at half rate.
		_rotationAngle -= Mathf.Min(Vector3.Magnitude(_velocity) / _speed * 2f, 1f) * _rotationSpeed * delta;
		
		_rotation = Quaternion.Euler(0f, 0f, _rotationAngle);
	}
	
	public virtual void DetachChild (BaseChainStar aChild) {
		// The argument is ignored; whichever child is linked is cleared.
		child = null;
	}
	
	public virtual void DeatchFromMother (BaseChainStar aMother) {
		if (aMother == null)
			return;
		
		// The mother's child link is cleared as well as this star's mother link, so neither side
		// keeps a stale reference.
		aMother.DetachChild(this);
		mother = null;
	}
	
	public override void Explode() {
		// The call recurses to the tail, so only the last star in the chain explodes.
		if (child != null) {
			child.Explode();
		} else {
			base.Explode();
		}
	}

    public override void ChangeTo(StarType type)
    {
        // Only the tail changes type, and it then leaves its mother, which shortens the chain by
        // one link.
        if (child != null)
        {
            child.ChangeTo(type);
        }
        else
        {
            base.ChangeTo(type);
            if (mother != null)
            {
                DeatchFromMother(mother);
            }
        }

    }
	
	/// <summary>
	/// As with ChangeTo, only the tail freezes and then detaches from its mother.
	/// </summary>
	public override void Freeze (float duration) {
		if (child != null) {
			child.Freeze(duration);
		} else {
			base.Freeze(duration);
			if (mother != null)
				DeatchFromMother(mother);
		}
	}
	
	public override void Detach () {
		base.Detach();
		if (mother != null) DeatchFromMother (mother);
	}
	
	public override void Kick (Vector3 force, Vector3 torque) {
		base.Kick (force, torque);
		// Each link draws its own factor after the base kick, so the jitter compounds down the
		// chain; two draws of 0.8 give 0.64.
		force *= UnityEngine.Random.Range(0.8f, 1.2f);
		torque *= UnityEngine.Random.Range(0.8f, 1.2f);

		if (child != null) {
			child.Kick(force, torque);
		}
	}

    /// <summary>
    /// When a star is destroyed it unlinks from its mother and asks the controller to remove its
    /// child, which in turn does the same down the chain.
    /// </summary>
    protected void OnDestroy()
    {
        if (mother != null)
        {
            mother.DetachChild(this);
        }

        mother = null;

        if (child != null)
        {
            _gameController.RemoveStar(child);
        }

        child = null;
    }
}
