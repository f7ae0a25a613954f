/*
 * A button that fires the "Gong" trigger on its Animator on press instead of the default scale
 * animation, and relays the animation-finished event to receiverGameObject as OnGongAnimDidFinish.
 */
using UnityEngine;

public class PlayButton : Button 
{
    private Animator animator;

    #region Init
    protected override void Awake()
    {
        base.Awake();
        
        scaleAnimation = false;
        animator = GetComponent<Animator>();
    }
    #endregion
    #region Button Events
    protected override void OnButtonDown()
    {
        base.OnButtonDown();
        
        animator.SetTrigger("Gong");
    }
    #endregion
    #region Animation Events
    private void OnGongAnimDidFinish()
    {
        receiverGameObject.SendMessage("OnGongAnimDidFinish");
    }
    #endregion
}
