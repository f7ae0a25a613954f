using UnityEngine;

/// <summary>
/// The boss model's Animator: its attack mode ("AttackMode" bool). An attack with the mechanic
/// sound is one throw and leaves the mode after mechanicAttackDuration; one without (the time
/// attack) holds the mode until StopAttackMode.
/// </summary>
public class BossAnimator : MonoBehaviour
{
    public AudioClip soundMechanic;
    public float mechanicAttackDuration = 2f;

    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void StartAttackMode(bool playMechanicSound)
    {
        CancelInvoke("StopAttackMode");
        animator.SetBool("AttackMode", true);

        if (playMechanicSound)
        {
            SoundManager.Instance.Play(soundMechanic, 1f);
            Invoke("StopAttackMode", mechanicAttackDuration);
        }
    }

    public void StopAttackMode()
    {
        CancelInvoke("StopAttackMode");
        animator.SetBool("AttackMode", false);
    }
}
