/*
 * Drives one booster slot on the game board. It shows the booster's active or passive icon, passes
 * its count and coin state to the badge, and animates a radial refill timer. Each frame, Update
 * advances the timer from a wall-clock start plus unscaled game time. When the timer completes,
 * OnTimersUp asks DataManager to top the item up and restarts the timer while auto-fill continues.
 * An item-recommend event, subscribed while the button is enabled, replays the unlock animation
 * three times for the matching booster.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class BoosterButton : GameBoardButton
{
    public List<BoosterButtonSprite> sprites = new List<BoosterButtonSprite>();

    public BoosterType _boosterType;

    /// <summary>
    /// Starts at -1 until SetCount is first called; the count setter goes through SetCount, so the
    /// badge stays in step.
    /// </summary>
    private int _count = -1;

    private bool _isBoosterEnabled = true;


    private bool _isTimerRunning;

    private float timerStartGameTime;

    private double timerStartRealTime;

    private double progressStartTime;

    private float progressDuration;

    private SpriteRenderer iconSpriteRenderer;

    private DataManager dataManager;

    public GameBoard gameBoard;

    public Transform icon;

    public BoosterButtonBadge badge;

    public BuildCircleMesh progress;

    public GameObject unlockAnimPrefab;

    public Material blackBorder;

    public Material white;


    public BoosterType boosterType
    {
        get { return _boosterType; }
    }

    public bool isBoosterEnabled
    {
        get { return _isBoosterEnabled; }
    }


    public bool isTimerRunning
    {
        get { return _isTimerRunning; }
    }

    public int count
    {
        get { return _count; }
        set { SetCount(value); }
    }

    protected override void Awake()
    {
        base.Awake();

        iconSpriteRenderer = icon.GetComponent<SpriteRenderer>();

        dataManager = DataManager.Instance;
        badge.Hide();
    }

    protected override void Update()
    {
        base.Update();

        if (_isTimerRunning)
        {
            // Current wall time is estimated as the start reading plus the unscaled seconds since
            // then. Example: the fill began at 100 and the timer started at 130 with unscaledTime
            // 10. With unscaledTime now 25 and duration 60, (130 + 15 - 100) / 60 = 0.75, so
            // startAngle becomes 270.
            float progress = (float)((timerStartRealTime + (Time.unscaledTime - timerStartGameTime) - progressStartTime) /
                             progressDuration);
            if (progress > 1)
                progress = 1;

            this.progress.startAngle = 360 * progress;


            // The clamp above makes this exact comparison reachable once the duration has elapsed.
            if (progress == 1)
                OnTimersUp();
        }
    }


    private void UpdateSprite()
    {
        int index = GetSpriteIndex(_boosterType);
        iconSpriteRenderer.sprite =
            _isBoosterEnabled ? sprites[index].activeSprite : sprites[index].passiveSprite;
    }

    private int GetSpriteIndex(BoosterType type)
    {
        for (int i = 0; i < sprites.Count; i++)
        {
            if (sprites[i].boosterType == type)
                return i;
        }

        return -1;
    }


    public void SetBoosterType(BoosterType type)
    {
        // The badge reset, timer stop and sprite refresh happen only on a real type change; a
        // repeat call with the same type keeps the running timer.
        if (_boosterType != type)
        {
            _boosterType = type;
            _isBoosterEnabled = true;
            UpdateSprite();

            StopTimer();


            badge.boosterType = type;
            // Reset ends with SetNumber(0), which reactivates the badge, so the None check below
            // must come after it to keep the badge hidden.
            badge.Reset();
            badge.Init();
        }

        if (type == BoosterType.None)
        {
            badge.Hide();
        }
    }

    public void SetCount(int count)
    {
        _count = count;
        badge.number = count;
    }

    public void UseSoftCoin(bool use)
    {
        badge.UseSoftCoin(use);
    }

    //Timer functions
    public void StartTimer(long startTime, float duration)
    {
        if (!_isTimerRunning)
        {
            // The progress ring is switched on only on the first start; a restart while running
            // just retargets the timing fields.
            this.progress.gameObject.SetActive(true);
        }

        _isTimerRunning = true;
        timerStartRealTime = Ixtefen.Utils.GetGMTInSeconds();
        timerStartGameTime = Time.unscaledTime;

        progressStartTime = startTime;
        this.progressDuration = duration;

        // A start time in the future is pulled back to now, so the ring begins at 0 rather than at
        // a negative angle.
        if (progressStartTime > timerStartRealTime)
            progressStartTime = timerStartRealTime;

        float progress = (float)((timerStartRealTime - progressStartTime) / progressDuration);
        if (progress > 1)
            progress = 1;

        this.progress.startAngle = 360 * progress;
    }


    public void StopTimer()
    {
        if (!_isTimerRunning)
            return;

        _isTimerRunning = false;

        progress.gameObject.SetActive(false);
    }

    private void OnTimersUp()
    {
        StopTimer();

        // Reads the item and its timing settings from DataManager; the refill amount returned
        // decides whether the badge count changes.
        InGameItem inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(this.boosterType));


        InGameItemTimeCost timeCost = inGameItem.settings.timeCost;

        int addedNumber = dataManager.FillInGameItem(inGameItem);

        if (addedNumber > 0)
        {
            int count = inGameItem.count;

            SetCount(count);

            // Keeps refilling only while the count is below the auto-fill cap; reaching the cap
            // leaves the timer stopped.
            if (count < timeCost.maxAutoFillCount)
            {
                StartTimer(inGameItem.fillStartTime, timeCost.amount);
            }
        }
        else
        {
            StartTimer(inGameItem.fillStartTime, timeCost.amount);
        }
    }


    public void SetBoosterEnabled(bool enabled)
    {
        if (_isBoosterEnabled != enabled)
        {
            _isBoosterEnabled = enabled;

            UpdateSprite();
        }
    }

    /** ------------------- Unlock Anims start ------------------- */

    public void ShowUnlockAnimThreeTime()
    {
        ShowUnlockAnim();
        // Invoke finds the method by name, so renaming ShowUnlockAnim breaks these two delayed
        // plays at 1 and 2 seconds.
        Invoke("ShowUnlockAnim", 1);
        Invoke("ShowUnlockAnim", 2);
    }

    public void ShowUnlockAnim()
    {
        // A yellow overlay at 0.75 alpha is parented to the button; it waits 0.25 s, fades out
        // over 0.6 s, and is destroyed through its OnComplete parameter when the fade ends.
        GameObject anim = Instantiate(unlockAnimPrefab);
        anim.transform.parent = transform;
        anim.transform.localPosition = new Vector3(0, 0, -0.05f);
        anim.transform.localScale = new Vector3(1.5f, 1.5f, 1f);

        SpriteRenderer renderer = anim.GetComponent<SpriteRenderer>();
        renderer.color = new Color(1, 1, 0, 0.75f);

        HOTween.To(renderer, 0.6f,
            new TweenParms().Delay(0.25f).Prop("color", new Color(1, 1, 0, 0)).OnComplete(
                OnUnlockAnimColorAnimDidFinish, anim));

        Tweener tweener1 =
            HOTween.To(transform, 0.4f,
                new TweenParms().Prop("localScale", new Vector3(1.14f, 1.14f, 1)).Ease(EaseType.EaseOutSine));
        Tweener tweener2 =
            HOTween.To(transform, 0.15f,
                new TweenParms().Prop("localScale", new Vector3(0.93f, 0.93f, 1)).Ease(EaseType.EaseInOutSine));
        Tweener tweener3 =
            HOTween.To(transform, 0.1f,
                new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutSine));

        // The button itself bounces: 0.4 s up to 1.14, a 0.25 s hold, 0.15 s down to 0.93, then
        // 0.1 s back to 1, before the game board is notified.
        Sequence inputAnimationSequence = new Sequence(new SequenceParms().OnComplete(OnUnlockAnimDidFinish));
        inputAnimationSequence.Append(tweener1);
        inputAnimationSequence.AppendInterval(0.25f);
        inputAnimationSequence.Append(tweener2);
        inputAnimationSequence.Append(tweener3);
        inputAnimationSequence.Play();

        if (soundManager != null)
            soundManager.Play("Booster Unlock");
    }

    private void OnUnlockAnimColorAnimDidFinish(TweenEvent e)
    {
        Destroy((GameObject)e.parms[0]);
    }

    private void OnUnlockAnimDidFinish()
    {
        // SendMessage dispatches by method name to the components on the game board's object,
        // passing this button.
        gameBoard.gameObject.SendMessage("OnBoosterButtonUnlockAnimDidFinish", this);
    }
    /** ------------------- Unlock Anims finish ------------------- */

    private void OnItemRecommend(BoosterType boosterType)
    {
        if (boosterType == this.boosterType)
        {
            ShowUnlockAnimThreeTime();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        EventManager.OnItemRecommend += OnItemRecommend;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        // Runs from both OnDisable and OnDestroy; removing a handler that is not subscribed does
        // nothing for C# events.
        EventManager.OnItemRecommend -= OnItemRecommend;
    }
}
