/*
 * Base class for a HUD text label that fades its alpha in and out with HOTween. It destroys itself
 * once fully faded out or when the game resets. Subclasses call the protected Init with their text
 * and position, and can override the visibility callbacks and the event registration.
 */
using Holoville.HOTween;
using UnityEngine;

public class GameHudInfo : MonoBehaviour
{
    protected GameController gameController;

    private bool isVisible;
    /// <summary>
    /// Shared by every fade and changed only in alpha, so the label's RGB always ends up white.
    /// </summary>
    private Color color = Color.white;


    [Header("Linked Objects")]
    
    public TMPro.TextMeshPro label;
    

    protected virtual void Awake()
    {
        // Starts fully transparent without a tween, so neither OnInvisible nor the destroy runs.
        UpdateAlpha(0, 0);
    }

    protected void Init(string text, GameController controller, Vector3 position)
    {
        label.text = text;
        gameController = controller;
        transform.position = position;
    }

    public void Show(float delay)
    {
        if (isVisible)
            return;

        isVisible = true;
        UpdateAlpha(1, 1, delay);
    }

    public void Hide()
    {
        if (!isVisible)
            return;

        isVisible = false;
        // Fades out over 1 s; by default OnInvisible then destroys the object.
        UpdateAlpha(0, 1);
    }

    private void  UpdateAlpha(float alpha, float time, float delay = 0)
    {
        color.a = alpha;

        if (time > 0)
        {
            TweenParms tween = new TweenParms().Prop("color", color);

            // The target alpha picks the callback: 0 leads to OnInvisible, anything else to
            // OnVisible.
            if (alpha == 0)
                tween.OnComplete(OnInvisible);
            else
                tween.OnComplete(OnVisible);

            if (delay > 0)
                tween.Delay(delay);

            HOTween.To(label, time, tween);
        }
        else
        {
            label.color = color;
        }
    }

    protected virtual void OnVisible()
    {
    }

    protected virtual void OnInvisible()
    {
        Destroy(gameObject);
    }


    private void OnGameReset()
    {
        Destroy(gameObject);
    }


    private void OnEnable()
    {
        RegisterEvents();
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    /// <summary>
    /// The inherited version of this method is expected to call 'base.RegisterEvents()'
    /// as the very first instruction.
    /// </summary>
    protected virtual void RegisterEvents()
    {
        EventManager.OnGameReset += OnGameReset;
    }

    /// <summary>
    /// The inherited version of this method is expected to call 'base.UnregisterEvents()'
    /// as the very last instruction.
    /// </summary>
    protected virtual void UnregisterEvents()
    {
        EventManager.OnGameReset -= OnGameReset;
    }
}
