/*
 * Animated tutorial hand that plays one of three gestures: slash, tap or point. A slash builds a
 * dashed VectorLine at an extended start point. OnHandTouchDown then tweens the hand to the end
 * point, and the line's end follows the hand. OnHandAnimDidFinish loops the slash until Stop is
 * called. isPlaying rejects a second gesture, while willAnimStop and willDestroy defer ending and
 * destruction to OnHandAnimDidFinish. While enabled, the hand freezes its Animator on game pause
 * or when a popup is shown, and resumes it afterwards.
 */
using UnityEngine;
using Vectrosity;
using Holoville.HOTween;

public class TutorialHand : MonoBehaviour
{
    #region Boolean Variables
    /// <summary>
    /// isPlaying blocks new Start calls. willAnimStop makes the next finished slash cycle end
    /// instead of looping. willDestroy removes the object at the next finished cycle.
    /// </summary>
    bool isPlaying, willAnimStop, willDestroy;
    #endregion

    #region Delegate Variables
    /// <summary>
    /// When a cycle ends in OnHandAnimDidFinish, receiverObject gets a SendMessage with this method
    /// name. Nothing is sent unless both are set.
    /// </summary>
    public GameObject receiverObject;
    public string receiverAnimDidFinishMethodName;
    #endregion

    #region Enums
    enum HandAnimType
    {
        None,
        Slash,
        Tap,
        Point
    }
    #endregion

    #region Header
    [Header("Linked Objects")]
    public SpriteRenderer imageRenderer;
    Animator animator;
    #endregion

    #region Mateials
    [Header("Mateials")]
    public Material dashlineMaterial;
    #endregion

    #region Sprites
    [Header("Sprites")]
    public Sprite handSprite;
    public Sprite arrowSprite;
    #endregion

    #region Vector3 Variables
    Vector3 slashPoint1, slashPoint2;
    #endregion

    #region VectorLine Variables
    VectorLine dashline;
    GameObject dashlineGo;
    Vector3[] dashlinePoints;
    #endregion

    #region Tween Variables
    Tweener tween;
    #endregion

    HandAnimType animType;

    #region Methods
    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Sets the sorting layer only on direct children that have a SpriteRenderer; the object's own
    /// renderer and deeper children keep theirs. A null or empty name changes nothing.
    /// </summary>
    public void Init(string sortingLayerName)
    {
        if (!string.IsNullOrEmpty(sortingLayerName))
        {
            foreach (Transform item in transform)
            {
                SpriteRenderer itemSpriteRenderer = item.GetComponent<SpriteRenderer>();
                if (itemSpriteRenderer != null)
                {
                    itemSpriteRenderer.sortingLayerName = sortingLayerName;
                }
            }
        }
    }

    public void UseArrowSprite()
    {
        imageRenderer.sprite = arrowSprite;
    }

    public void UseHandSprite()
    {
        imageRenderer.sprite = handSprite;
    }

    public void StartSlashAnimation(Vector2 startPoint, Vector2 endPoint)
    {
        // Ignored while any gesture is running, so call Stop first.
        if (isPlaying)
        {
            return;
        }

        animType = HandAnimType.Slash;
        isPlaying = true;
        willAnimStop = false;

        // Pushes both points 0.35 units outward along the line. For a start of (0,0) and an end of
        // (1,0), dir is (-0.35,0), so slashPoint1 is (-0.35,0) and slashPoint2 is (1.35,0).
        Vector2 dir = (startPoint - endPoint).normalized * 0.35f;

        slashPoint1 = startPoint + dir;
        slashPoint2 = endPoint - dir;

        // Rotates the hand using the angle that Angle2D gives for the vector from slashPoint2 back
        // to slashPoint1, plus 180 degrees.
        transform.localRotation = Quaternion.Euler(0f, 0f, miraTo.Math.Angle2D(1, 0, slashPoint1.x - slashPoint2.x, slashPoint1.y - slashPoint2.y) + 180);

        // Both points start at slashPoint1, so the line has zero length. OnSlashSlideUpdate then
        // moves the second point along with the hand.
        dashlinePoints = new Vector3[] { slashPoint1, slashPoint1 };
        // Each slash uses its own copy of the material, so fading it leaves the dashlineMaterial
        // asset unchanged.
        dashline = new VectorLine("Slash Dashline", dashlinePoints, new Material(dashlineMaterial), miraTo.Config.dashlineThickness, LineType.Continuous);
        dashline.layer = LayerMask.NameToLayer(miraTo.Config.layerNameUI);
        dashline.textureScale = 1f;
        dashlineGo = dashline.vectorObject;

        StartSlashAnim();
    }

    public void StartTapAnimation(Vector2 point, float angle = 0f)
    {
        if (isPlaying)
        {
            return;
        }

        animType = HandAnimType.Tap;
        isPlaying = true;
        willAnimStop = false;

        StartTapAnim(point, angle);
    }

    public void StartPointAnimation(Vector2 point, float angle = 0f)
    {
        if (isPlaying)
        {
            return;
        }

        animType = HandAnimType.Point;
        isPlaying = true;
        willAnimStop = false;

        StartPointAnim(point, angle);
    }

    /// <summary>
    /// Does nothing when idle, which also ignores destroy. A slash ends asynchronously: its slide
    /// is killed, and the dashline fades over 0.2 s and is then destroyed. isPlaying stays true
    /// until OnHandAnimDidFinish sees willAnimStop. Tap and point clear isPlaying at once.
    /// </summary>
    public void Stop(bool destroy = false)
    {
        if (!isPlaying)
        {
            return;
        }

        if (animType == HandAnimType.Slash)
        {
            if (tween != null)
            {
                HOTween.Kill(tween);
                tween = null;
            }
            willAnimStop = true;
            // HOTween calls DestroyDashline on this GameObject by name when the fade completes.
            FadeOutDashline(0.2f, "DestroyDashline");
            animator.SetTrigger("End");
        }
        else if (animType == HandAnimType.Tap)
        {
            animator.SetTrigger("Tap End");
            isPlaying = false;
        }
        else if (animType == HandAnimType.Point)
        {
            animator.SetTrigger("Point End");
            isPlaying = false;
        }

        willDestroy = destroy;
    }

    /// <summary>
    /// During a gesture, destruction waits for OnHandAnimDidFinish; otherwise the GameObject is
    /// destroyed immediately.
    /// </summary>
    public void Destroy()
    {
        if (isPlaying)
        {
            willDestroy = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Only the Animator is frozen; a running HOTween slide keeps moving.
    /// </summary>
    void Pause()
    {
        animator.speed = 0f;
    }

    void Resume()
    {
        animator.speed = 1f;
    }

    /// <summary>
    /// Restarts a slash cycle from slashPoint1 with Touch Down set. The slide itself starts later,
    /// in OnHandTouchDown.
    /// </summary>
    void StartSlashAnim()
    {
        transform.position = slashPoint1;
        animator.SetBool("Tap", false);
        animator.SetBool("Touch Down", true);
        animator.SetBool("Touch Up", false);
        animator.SetBool("Point", false);
        animator.SetTrigger("Start");
    }

    void StartSlashSlideAnimation()
    {
        float distance = Vector3.Distance(slashPoint1, slashPoint2);
        // Moves at 3 units per second, so a 1.5-unit slash takes 0.5 s.
        float duration = distance / 3f;
        tween = HOTween.To(transform, duration, new TweenParms()
                .IntId(miraTo.Config.tweenIdGame)
                .Prop("position", slashPoint2)
                .Ease(EaseType.EaseInOutSine)
                .OnStart(OnSlashSlideStart)
                .OnUpdate(OnSlashSlideUpdate)
                .OnComplete(OnSlashSlideAnimDidFinish)
           );
    }

    /// <summary>
    /// Restores full opacity, because the previous cycle's fade left the material at alpha 0.
    /// </summary>
    void OnSlashSlideStart()
    {
        if (dashline != null && dashline.material != null)
        {
            dashline.material.color = Color.white;
        }
    }

    void OnSlashSlideUpdate()
    {
        dashlinePoints[1] = transform.position;
        if (dashline != null)
        {
            dashline.Draw3D();
        }
        else
        {
            Debug.Log("!!! ERRRR");
        }
    }

    /// <summary>
    /// Fades the line over 0.4 s but keeps it, so the next loop reuses the same line.
    /// </summary>
    void OnSlashSlideAnimDidFinish()
    {
        tween = null;
        animator.SetBool("Touch Up", true);
        FadeOutDashline(0.4f);
    }

    /// <summary>
    /// Tweens the material to white at alpha 0. When a name is given, HOTween sends it to this
    /// GameObject at the end of the fade. dashline must not be null.
    /// </summary>
    void FadeOutDashline(float time, string OnCompleteFuncName = null)
    {
        TweenParms parms = new TweenParms();
        parms.IntId(miraTo.Config.tweenIdGame);
        parms.Prop("color", new Color(1f, 1f, 1f, 0f));
        if (OnCompleteFuncName != null)
        {
            parms.OnComplete(gameObject, OnCompleteFuncName);
        }
        HOTween.To(dashline.material, time, parms);
    }

    /// <summary>
    /// Returns at once when there is no line, so only the first of repeated calls from Stop's fade
    /// and OnDestroy has any effect.
    /// </summary>
    void DestroyDashline()
    {
        if (dashline == null)
        {
            return;
        }
        Destroy(dashlineGo);
        dashline = null;
        dashlineGo = null;
    }

    void TriggerAnimDidFinishCallback()
    {
        if (receiverObject != null && receiverAnimDidFinishMethodName != null)
        {
            receiverObject.SendMessage(receiverAnimDidFinishMethodName);
        }
    }

    void StartTapAnim(Vector2 point, float angle)
    {
        transform.position = point;
        // An angle of exactly 0 keeps the current rotation, such as one left by an earlier slash.
        if (angle != 0)
        {
            transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        }
        animator.SetBool("Tap", true);
        animator.SetBool("Touch Down", false);
        animator.SetBool("Touch Up", false);
        animator.SetBool("Point", false);
        animator.SetTrigger("Start");
    }

    void StartPointAnim(Vector2 point, float angle)
    {
        transform.position = point;
        if (angle != 0)
        {
            transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        }
        animator.SetBool("Tap", false);
        animator.SetBool("Touch Down", false);
        animator.SetBool("Touch Up", false);
        animator.SetBool("Point", true);
        animator.SetTrigger("Start");
    }

    /// <summary>
    /// Not called within this class. It begins the slide once the hand has touched down.
    /// </summary>
    void OnHandTouchDown()
    {
        StartSlashSlideAnimation();
    }

    void OnHandTouchUp()
    {
    }

    /// <summary>
    /// Ends each animation cycle. A pending Stop finishes here and notifies the receiver, an
    /// unstopped slash loops, and a tap ends and notifies. A point cycle leaves the state as it is.
    /// The destroy check runs after every branch.
    /// </summary>
    void OnHandAnimDidFinish()
    {
        if (willAnimStop)
        {
            willAnimStop = false;
            isPlaying = false;
            TriggerAnimDidFinishCallback();
        }
        else if (animType == HandAnimType.Slash)
        {
            StartSlashAnim();
        }
        else if (animType == HandAnimType.Tap)
        {
            isPlaying = false;
            TriggerAnimDidFinishCallback();
        }

        if (willDestroy)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Handlers are removed in both OnDisable and OnDestroy. Removing a handler that is not
    /// subscribed does nothing.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnGamePause += Pause;
        EventManager.OnGameResume += Resume;
        EventManager.OnPopupLayerVisible += Pause;
        EventManager.OnPopupLayerInvisible += Resume;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
        DestroyDashline();
    }

    void UnregisterEvents()
    {
        EventManager.OnGamePause -= Pause;
        EventManager.OnGameResume -= Resume;
        EventManager.OnPopupLayerVisible -= Pause;
        EventManager.OnPopupLayerInvisible -= Resume;
    }
    #endregion
}
