/*
 * Child of a mother star. It moves like any star until GoBack is called, then waits out a delay,
 * detaches and flies straight to the mother with rising speed, a fading-in blur and a trail. Its
 * status runs Normal, WaitingForGoingBack, GoingBack, and each side tells the other when it is
 * destroyed.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

public class MotherChildStar : Star {
	private float goBackSpeed = 40f;
	[System.NonSerialized]
	public MotherStar mother;
	//=========================

	private MotherChildStarStatus _status;
	private Material blurMaterial;
	private float blurAlpha;
	private float goBackDelay;
	//=========================

	[Header("Linked Objects")]
	public GameObject blur;
	public SmoothTrail trail;
	//=========================

	public MotherChildStar() {
	}

	public MotherChildStarStatus status {
		get { return _status; }
	}

	protected override void Awake () {
		base.Awake();

		_type = StarType.MotherChild;
		blurMaterial = blur.GetComponent<Renderer>().material;
	}

	protected override void UpdateLogic (float delta) {
		// While returning, normal movement is bypassed: speed rises by goBackSpeed per second and
		// the star steps that far toward the mother, snapping onto it once it is closer than one
		// step.
		if (_status == MotherChildStarStatus.GoingBack && mother != null) {
			Vector3 pos = transform.position;
			Vector3 m_pos = mother.transform.position;

			var dist = Vector3.Distance(pos, m_pos);
			_speed += goBackSpeed * delta;

			var dist2 = _speed * delta;
			if (dist > dist2) {
				// Example: 10 units away with a step of 2 gives ratio 0.2, so the star covers a
				// fifth of the gap.
				var ratio = dist2 / dist;
				_position = new Vector3(pos.x + (m_pos.x - pos.x) * ratio,
					pos.y + (m_pos.y - pos.y) * ratio,
					pos.z + (m_pos.z - pos.z) * ratio);

				//--set rotation
				Vector3 _dir = m_pos - pos;
				_rotation = Quaternion.Euler(0f, 0f, miraTo.Math.Angle2D(1f, 0f, _dir.x, _dir.y) - 180f);

				//--update blur
				if (blurAlpha < 1f) {
					// At 5 per second the blur fades in fully over 0.2 seconds.
					blurAlpha += 5f * delta;
					if (blurAlpha > 1f) { blurAlpha = 1f; }
					blurMaterial.color = new Color(1f, 1f, 1f, blurAlpha);
				}
			} else {
				_position = m_pos;
			}
		} else {
			base.UpdateLogic(delta);
			if (_status == MotherChildStarStatus.WaitingForGoingBack) {
				goBackDelay -= delta;
				if (goBackDelay < 0) {
					//--set status
					_status = MotherChildStarStatus.GoingBack;

					//--show blur
					blur.SetActive(true);
					blurMaterial.color = new Color(1f, 1f, 1f, 0f);

					//--start trail
					trail.Emit = true;

					Detach();
				}
			}
		}
	}

	public void GoBack(float delay) {
		// Repeat calls while waiting or returning are ignored, so the first delay stands.
		if (_status == MotherChildStarStatus.WaitingForGoingBack ||
			_status == MotherChildStarStatus.GoingBack) { return; }

		//--update status
		_status = MotherChildStarStatus.WaitingForGoingBack;

		//--set delay
		goBackDelay = delay;
	}

	public void MotherDied() {
		mother = null;
		// A returning child has no mother left to reach, so it is destroyed; a waiting one drops
		// back to normal movement.
		if (_status == MotherChildStarStatus.GoingBack) {
			//--DESTROY
			Destroy(gameObject);
		} else if (_status == MotherChildStarStatus.WaitingForGoingBack) {
			_status = MotherChildStarStatus.Normal;
		}
	}

	protected void OnDestroy() {
		if (mother != null) {
			mother.ChildDestroyed(this);
		}

		mother = null;
	}

	#region Enums

	public enum MotherChildStarStatus {
		Normal,
		WaitingForGoingBack,
		GoingBack,
	}

	#endregion
}
