/*
 * Slides a panel up from the bottom edge of the screen and back down with HOTween. Its buttons
 * stay disabled while it is off screen, leaving, or while the screen is locked. Awake computes the
 * shown and hidden heights from the screen height and parks the panel in the hidden position. Show
 * tweens the panel in and enables the buttons on arrival. Close disables the buttons first and,
 * once the panel is down, destroys it if asked. Subclasses react to button state through
 * OnButtonStatusChanged.
 */
using UnityEngine;

using Holoville.HOTween;

public class BottomPopup : MonoBehaviour
{
    const float bgHeight = 1.69f;

    bool buttonsEnabled = true;
    bool destroyWhenClosed = true;

    Vector3 defaultAppearPos;
    Vector3 defaultDisappearPos;

    #region Implementation

    protected virtual void Awake()
    {
        
        defaultAppearPos = transform.localPosition;
        // Worked: with orthoScreenHeight 10, the shown y is -5 + 0.845 - 0.22 = -4.375, so the
        // 1.69-high background sits just above the bottom edge.
        defaultAppearPos.y = -Device.orthoScreenHeight * 0.5f + bgHeight * 0.5f - 0.22f;

        defaultDisappearPos = transform.localPosition;
        // For the same screen, the hidden y is -5 - 0.845 - 0.75 = -6.595, fully below the edge.
        defaultDisappearPos.y = -Device.orthoScreenHeight * 0.5f - bgHeight * 0.5f - 0.75f;

        transform.localPosition = defaultDisappearPos;
        // buttonsEnabled starts true, so this call really fires OnButtonStatusChanged(false)
        // instead of being skipped.
        ChangeButtonStatus(false);
    }

    public void ChangeButtonStatus(bool enable)
    {
        // Skipping unchanged states means subclasses are not notified twice, for example by a
        // screen lock followed by Close.
        if (buttonsEnabled == enable) return;
        buttonsEnabled = enable;
        OnButtonStatusChanged(enable);
    }
    protected virtual void OnButtonStatusChanged(bool status) { }

    #endregion

    #region Components

    public void Show(bool withAnimation = true)
    {
        Vector3 targetPos = defaultAppearPos;
        targetPos.z = transform.localPosition.z;

        // withAnimation is not read here; Show always tweens over 0.4 s.
        HOTween.To(transform, 0.4f, new TweenParms().Prop("localPosition", targetPos)
                                                     .Ease(EaseType.EaseOutExpo)
                                                    .OnComplete(OnEnterScreen)
        ); 
    }

    public void Close(bool destroy = true, bool withAnimation = true, float delay = 0)
    {
        destroyWhenClosed = destroy;

        ChangeButtonStatus(false);

        Vector3 targetPos = defaultDisappearPos;
        targetPos.z = transform.localPosition.z;

        if (withAnimation)
        {
            HOTween.To(transform, 0.25f, new TweenParms().Delay(delay)
                                                         .Prop("localPosition", targetPos)
                                                         .Ease(EaseType.EaseInSine)
                                                         .OnComplete(OnExitScreen)
            );
        }
        else
        {
            transform.localPosition = targetPos;
            OnExitScreen();
        }
    }

    protected virtual void OnEnterScreen()
    {
        ChangeButtonStatus(true);
    }

    protected virtual void OnExitScreen()
    {
        if (destroyWhenClosed) Destroy(gameObject);
    }

    #endregion

    #region Monobehaviour

    void OnScreenLock() { ChangeButtonStatus(false); }
    void OnScreenUnlock() { ChangeButtonStatus(true); }

    protected virtual void OnEnable()
    {
        RegisterEvents();
    }

    protected virtual void OnDisable()
    {
        UnregisterEvents();
    }

    protected virtual void OnDestroy()
    {
        UnregisterEvents();
    }

    protected virtual void RegisterEvents()
    {
        GSEventManager.OnScreenLock += OnScreenLock;
        GSEventManager.OnScreenUnlock += OnScreenUnlock;
    }

    protected virtual void UnregisterEvents()
    {
        GSEventManager.OnScreenLock -= OnScreenLock;
        GSEventManager.OnScreenUnlock -= OnScreenUnlock;
    }
    #endregion
}
