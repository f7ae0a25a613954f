/*
 * Shows the energy refill countdown as mm:ss on a dashboard board, and fades or darkens that board
 * on request. UpdateTimer fetches the energy timer from MainTimer and starts it when energy is
 * below its maximum. It then runs or stops a coroutine that refreshes the label every 0.1 s of
 * unscaled time until the timer is up. UpdateTimer runs on enable and whenever EventManager
 * reports a status change for the energy timer. Show, Hide and SetDarkness tween the _alpha and
 * _darkness fields into one shared color used by both the background and the label.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using Holoville.HOTween;

public class DashboardTimer : MonoBehaviour
{
    MainTimer mainTimer;
    InGameItemTimer energyTimer;
    bool isTimerRunning;

    #region Check Timer

    IEnumerator CheckTimer()
    {
        while (true)
        {
            // Update label.
            int hour, min, sec;
            // Only minutes and seconds are displayed; the hour part is read and not used.
            energyTimer.GetTime(out hour, out min, out sec);
            SetTimerLabel(min, sec);
            // Stopping by name from inside the coroutine ends it, leaving the last value shown,
            // such as 00:00.
            if (energyTimer.isTimeUp) StopTimer();

            // An unscaled wait keeps the label refreshing even when Time.timeScale is 0.
            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.1f));
        }
    }

    void UpdateTimer()
    {
        // Start / Stop the timer.
        energyTimer = (InGameItemTimer)mainTimer.GetTimer(InGameItemKeys.GetEnergyKey());
        if (energyTimer != null)
        {
            if (!energyTimer.isRunning)
            {
                InGameItem energy = DataManager.Instance.GetInGameItem(InGameItemKeys.GetEnergyKey());
                if (energy != null)
                {
                    // The timer is started only while energy is below its cap; at full energy it
                    // stays stopped, and so does the label refresh.
                    if (energy.count < energy.settings.maxAmount)
                        energyTimer.StartTimer();
                }
            }
            
            if (energyTimer.isRunning) StarTimer();
            else StopTimer();
        }
        else StopTimer();
    }

    void StarTimer()
    {
        // The flag prevents a second CheckTimer coroutine; starting it by string name is what lets
        // StopTimer stop it by name.
        if (isTimerRunning) return;
        isTimerRunning = true;
        StartCoroutine("CheckTimer");
    }

    void StopTimer()
    {
        if (!isTimerRunning) return;
        isTimerRunning = false;
        StopCoroutine("CheckTimer");
    }

    void SetTimerLabel(int min, int sec)
    {
        // D2 pads to two digits, so 5 minutes 7 seconds shows as 05:07.
        label.text = min.ToString("D2") + ":" + sec.ToString("D2");
    }
    #endregion

    #region Visibility & Position
    
    [Header("Linked Object")]
    public GameObject board;
    public TextMeshPro label;
    public SpriteRenderer bg;

    bool isVisible = true;
    bool isDark;

    [System.NonSerialized]
    public float _alpha = 1;
    [System.NonSerialized]
    public float _darkness;

    Color color = Color.white;

    public void SetDarkness(bool dark)
    {
        if (dark == isDark) return;
        isDark = dark;
        HOTween.To(this, 0.3f, new TweenParms().Prop("_darkness", isDark ? 0.35f : 0)
                               .OnUpdate(UpdateDarkness));
    }

    public void Show(bool withAnimation = true)
    {
        if (isVisible) return;

        enabled = true;
        isVisible = true;
        board.SetActive(true);

        if (withAnimation)
        {
            HOTween.To(this, 0.25f, new TweenParms().Prop("_alpha", 1f)
                                                    .OnUpdate(UpdateAlpha));
        }
        else
        {
            _alpha = 1;
            UpdateAlpha();
        }
    }

    public void Hide(bool withAnimation = true)
    {
        if (!isVisible) return;
        isVisible = false;

        if (withAnimation)
        {

            HOTween.To(this, 0.25f, new TweenParms().Prop("_alpha", 0f)
                                                    .OnUpdate(UpdateAlpha)
                                                    .OnComplete(OnHideAnimationDidFinish));
        }
        else
        {
            _alpha = 0;
            UpdateAlpha();
            OnHideAnimationDidFinish();
        }
    }

    void UpdateDarkness()
    {
        // Darkness 0.35 gives r = g = b = 0.65; alpha lives in the same color field, so darkness
        // and fade combine instead of overwriting each other.
        color.b = color.g = color.r = 1 - _darkness;
        bg.color = label.color = color;
    }

    void UpdateAlpha()
    {
        color.a = _alpha;
        bg.color = label.color = color;
    }

    void OnHideAnimationDidFinish()
    {
        // If Show was called during the fade-out, isVisible is true again and the board is kept.
        if (isVisible) return;
        board.SetActive(false);
        // Disabling the component runs OnDisable, which stops the countdown coroutine and
        // unsubscribes from timer events.
        enabled = false;
    }

    #endregion

    #region Monobehaviour
    void Awake()
    {
        mainTimer = MainTimer.Instance;
    }

    void OnTimerStatusChanged(Timer timer, bool status)
    {
        if (timer.name == InGameItemKeys.GetEnergyKey())
        {
            UpdateTimer();
        }
    }

    void OnEnable()
    {
        UpdateTimer();
        EventManager.OnTimerStatusChanged += OnTimerStatusChanged;
    }

    void OnDisable()
    {
        StopTimer();
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        StopTimer();
        UnsubscribeEvent();
    }

    void UnsubscribeEvent()
    {
        EventManager.OnTimerStatusChanged -= OnTimerStatusChanged;
    }
    
    #endregion
}
