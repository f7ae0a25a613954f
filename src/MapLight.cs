/*
 * Fades a sprite light in and out with HOTween and, once fully shown, makes it flicker at random.
 * The private color field holds the target color, which both the fade tweens and the flicker
 * write. isFlicking gates all the work in Update. Show starts flicking only after its fade
 * completes, while Hide stops flicking first, then fades out and deactivates the object.
 */
using UnityEngine;

public class MapLight : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// The light starts fully transparent, so it stays invisible until Show raises the alpha.
    /// </summary>
    private Color color = new Color(1, 1, 1, 0);

    //Flick
    private bool isFlicking;
    private int flickCount;
    private float flickStartDelay;
    private float delayBetweenFlicks;
    /// <summary>
    /// delayBetweenFlicks is the pause between bursts. delayBetweenFlick is the gap between single
    /// flicks inside a burst, and it starts at zero, so a burst's first flick comes at once.
    /// </summary>
    private float delayBetweenFlick;
    
    [Header("Settings")]
    public bool isFlickEnabled = true;
    public float minFlickStartDelay;
    public float maxFlickStartDelay = 5;
    public int minFlickCount = 5;
    public int maxFlickCount = 10;
    public float minAlpha = 0.75f;
    public float maxAlpha = 1;
    public float minDelayBetweenFlicks = 10;
    public float maxDelayBetweenFlicks = 30;
    public float minDelayBetweenFlick = 0.1f;
    public float maxDelayBetweenFlick = 0.15f;

    
    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = color;
    }

    public void Show(bool withAnimation, float delay = 0f)
    {
        gameObject.SetActive(true);
        // Stops any unfinished fade, such as one started by Hide, before the new fade begins.
        Holoville.HOTween.HOTween.Kill(spriteRenderer);
        
        isFlicking = false;
        color.a = 1;

        if (withAnimation)
        {
            Holoville.HOTween.HOTween.To(spriteRenderer, 1,
                new Holoville.HOTween.TweenParms().Delay(delay)
                    .Prop("color", color)
                    .OnComplete(OnShowAnimDidFinish)); 
        }
        else
        {
            spriteRenderer.color = color;
            OnShowAnimDidFinish();
        }
    }

    private void OnShowAnimDidFinish()
    {
        if (isFlickEnabled)
        {
            StartFlick();
        }
    }

    public void Hide(bool withAnimation, float delay = 0f)
    {
        StopFlick();
        Holoville.HOTween.HOTween.Kill(spriteRenderer);
        
        color.a = 0;
        
        if (withAnimation)
        {
            Holoville.HOTween.HOTween.To(spriteRenderer, 1,
                new Holoville.HOTween.TweenParms().Delay(delay)
                    .Prop("color", color)
                    .OnComplete(OnHideAnimDidFinish)); 
        }
        else
        {
            spriteRenderer.color = color;
            OnHideAnimDidFinish();
        }
    }

    private void OnHideAnimDidFinish()
    {
        gameObject.SetActive(false);
    }
    
    private void StartFlick()
    {
        isFlicking = true;
        
        // Unity's integer Random.Range excludes its maximum, so the defaults 5 and 10 give 5 to 9
        // steps. The float ranges can return either end.
        flickCount = Random.Range(minFlickCount, maxFlickCount);
        flickStartDelay = Random.Range(minFlickStartDelay, maxFlickStartDelay);
        delayBetweenFlicks = Random.Range(minDelayBetweenFlicks, maxDelayBetweenFlicks);
    }

    private void StopFlick()
    {
        isFlicking = false;
    }

    /// <summary>
    /// Update is a countdown state machine: it first waits out the start delay, then the pause
    /// between bursts, then performs one flick each time the per-flick gap runs out. The start
    /// delay is drawn only in StartFlick, so it applies once per Show.
    /// </summary>
    private void Update()
    {
        if(!isFlicking)
            return;

        float deltaTime = Time.deltaTime;
        
        if (flickStartDelay > 0)
        {
            flickStartDelay -= deltaTime;
        }
        else
        {
            if (delayBetweenFlicks <= 0)
            {
                if (delayBetweenFlick <= 0)
                {
                    // Perform flick
                    flickCount--;
                    // The count is decremented before this check, so a count of 5 gives four
                    // dimmed flicks. The fifth step restores full alpha and draws a new pause and
                    // count.
                    if (flickCount > 0)
                    {
                        color.a = Random.Range(minAlpha, maxAlpha);
                        
                        delayBetweenFlick = Random.Range(minDelayBetweenFlick, maxDelayBetweenFlick);
                    }
                    else
                    {
                        color.a = 1;
                        
                        // Reset the flick
                        delayBetweenFlicks = Random.Range(minDelayBetweenFlicks, maxDelayBetweenFlicks);
                        flickCount = Random.Range(minFlickCount, maxFlickCount);
                    }
                    
                    spriteRenderer.color = color;
                }
                else
                {
                    delayBetweenFlick -= deltaTime;
                }
            }
            else
            {
                delayBetweenFlicks -= deltaTime;
            }
        }
    }
}
