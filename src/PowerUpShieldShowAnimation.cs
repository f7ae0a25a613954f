/*
 * Runs the shared power-up show tweens, then picks the Animator's Short or Normal trigger from
 * fastIntro.
 */
using UnityEngine;

public class PowerUpShieldShowAnimation : PowerUpShowAnimation {

	[Header("Linked Objects")]
	public Animator animator;

	protected override void PlayAnimation (bool fastIntro, bool slowFinal) {
		base.PlayAnimation(fastIntro, slowFinal);

		animator.SetTrigger(fastIntro ? "Short" : "Normal");
	}

}
