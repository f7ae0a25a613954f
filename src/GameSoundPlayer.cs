using UnityEngine;

/// <summary>
/// Plays one clip at a time on its own AudioSource (the looped sounds of an effect), after a delay
/// and with fades. Nothing starts while the sound setting is off.
/// </summary>
public class GameSoundPlayer : MonoBehaviour
{
    private AudioSource source;

    // The pending step (start or stop) waits delay seconds, then the volume moves to fadeTo.
    private float delay;
    private bool isStartPending;
    private bool isStopPending;
    private bool isFading;
    private float fadeFrom;
    private float fadeTo;
    private float fadeTime;
    private float fadeElapsed;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        source.playOnAwake = false;
    }

    public void Play(AudioClip clip)
    {
        Play(clip, 1f, 0f, 0f, false);
    }

    /// <summary>
    /// Replaces whatever plays or waits; the volume rises from 0 to volume over fadeInTime.
    /// </summary>
    public void Play(AudioClip clip, float volume, float delay, float fadeInTime, bool loop)
    {
        if (clip == null || !DataManager.Instance.isSoundEnabled)
        {
            return;
        }

        source.Stop();
        source.clip = clip;
        source.loop = loop;
        Schedule(true, delay, volume, fadeInTime);
    }

    /// <summary>
    /// After the delay the volume falls to 0 over fadeOutTime and the source stops; (0, 0) stops at
    /// once.
    /// </summary>
    public void Stop(float fadeOutTime, float delay)
    {
        Schedule(false, delay, 0f, fadeOutTime);
    }

    private void Schedule(bool start, float aDelay, float volume, float time)
    {
        isStartPending = start;
        isStopPending = !start;
        isFading = false;
        delay = aDelay;
        fadeTo = volume;
        fadeTime = time;
        Step(0f);
    }

    private void Update()
    {
        Step(Time.deltaTime);
    }

    private void Step(float deltaTime)
    {
        if (isStartPending || isStopPending)
        {
            delay -= deltaTime;
            if (delay > 0)
            {
                return;
            }

            if (isStartPending)
            {
                source.volume = 0f;
                source.Play();
            }
            fadeFrom = source.volume;
            fadeElapsed = 0f;
            isFading = true;
            isStartPending = false;
            deltaTime = 0f;
        }

        if (!isFading)
        {
            return;
        }

        fadeElapsed += deltaTime;
        source.volume = fadeElapsed >= fadeTime ? fadeTo : Mathf.Lerp(fadeFrom, fadeTo, fadeElapsed / fadeTime);
        if (fadeElapsed >= fadeTime)
        {
            isFading = false;
            if (isStopPending)
            {
                isStopPending = false;
                source.Stop();
            }
        }
    }
}
