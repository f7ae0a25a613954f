/*
 * Star with two models. Part 0, the saw, follows the star's rotation. Part 1 spins on its own,
 * with a speed that ramps toward a signed maximum chosen by path direction. UpdateTransform writes
 * both, plus the shadow.
 */
using UnityEngine;

public class SawStar : Star {
	[Header("Ying Yang")]
	public float yingYangRotationAcc = 15f;
	public float yingYangRotationSpeedMax = 400f;
	//============================
	
	private Transform saw;
	private Transform yingYang;
	private Transform shdTransform;
	//-----------------
	
	private float yingYangRotationSpeed;
	private float yingYangRotationAngle;
	//============================
	
	public SawStar() {
	}
	
	protected override void Awake() {
		base.Awake();
		
		_type = StarType.Saw;
		
		saw = _parts[0].transform;
		yingYang = _parts[1].transform;
		
		if (shadow != null) {
			shdTransform = shadow.transform;
		}
	}
	
	protected override void UpdateLogic(float delta) {
		base.UpdateLogic(delta);
		// Spin speed and angle hold still while the star is not moving.
		if (!_isMoving) { return; }

		/* update rotation of yinYang */
		if (directionOnPath == miraTo.Direction.Reverse) {
			// The ramp adds yingYangRotationAcc once per update, not scaled by delta. With 15 and
			// 400 it reaches full speed from rest in 27 updates, and a direction change sweeps it
			// through zero.
			if (yingYangRotationSpeed < yingYangRotationSpeedMax) {
				yingYangRotationSpeed += yingYangRotationAcc;
				if (yingYangRotationSpeed > yingYangRotationSpeedMax) {
					yingYangRotationSpeed = yingYangRotationSpeedMax;
				}
			}
		} else {
			if (yingYangRotationSpeed > -yingYangRotationSpeedMax) {
				yingYangRotationSpeed -= yingYangRotationAcc;
				if (yingYangRotationSpeed < -yingYangRotationSpeedMax) {
					yingYangRotationSpeed = -yingYangRotationSpeedMax;
				}
			}
		}
		
		yingYangRotationAngle += yingYangRotationSpeed * delta;
	}
	
	protected override void UpdateTransform (float delta) {
		transform.localPosition = _position;
		saw.localRotation = _rotation;
		yingYang.localRotation = Quaternion.Euler(0f, 0f, yingYangRotationAngle);
		if (shdTransform != null) {
			shdTransform.localRotation = _rotation;
		}
	}
}
