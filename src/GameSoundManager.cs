using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Manager class for background sound for each stage.
/// </summary>
public class GameSoundManager : SoundManager
{
    [Header("Slash")]
    public AudioClip[] slashSounds;

    public AudioClip slashWrong;
    public AudioClip slashMiss;
    public AudioClip ironCollide;

    [Header("Others")]
    public AudioClip podElectricity;

    private AudioSource podElectricitySource;
    private int podElectricityRetainCount = 0;

    private float lastIronCollideTime = 0;

    /// <summary>
    /// Play slash sound by soundIndex
    /// </summary>
    /// <param name="soundIndex"></param>
    public void PlaySlashSound(int soundIndex)
    {
        // soundIndex must lie within the range of slashSounds.
        Play(slashSounds[soundIndex], 1f);
    }

    /// <summary>
    /// Play slash wrong sound
    /// </summary>
    public void PlaySlashWrong()
    {
        Play(slashWrong, 1f);
    }

    /// <summary>
    /// Play slash miss sound
    /// </summary>
    public void PlaySlashMiss()
    {
        Play(slashMiss, 1f);
    }

    /// <summary>
    /// Play ironCollideSound
    /// </summary>
    public void PlayIronCollide()
    {
        float time = UnityEngine.Time.time;
        // At most one clang plays per 0.1s of scaled game time. Calls inside that window are
        // dropped and do not move the timestamp.
        if (time - lastIronCollideTime > 10 / 100f)
        {
            lastIronCollideTime = time;
            Play(ironCollide, 1f);
        }
    }

    /// <summary>
    /// Enable electricity sound with looping
    /// </summary>
    public void EnablePodElectricitySound()
    {
        if (podElectricitySource == null)
        {
            // The source is created once with playOnAwake off, so nothing plays until
            // OnPodElectricityStart.
            podElectricitySource = gameObject.AddComponent<AudioSource>();
            podElectricitySource.loop = true;
            podElectricitySource.volume = 0.3f;
            podElectricitySource.clip = podElectricity;
            podElectricitySource.playOnAwake = false;
        }
    }

    /// <summary>
    /// Toggle electricity sound when there is object in room
    /// </summary>
    public void OnPodElectricityStart()
    {
        // This is a retain count. Only the first start plays and only the last stop stops, so
        // starts and stops must be balanced.
        if (isEnabled && podElectricitySource && podElectricityRetainCount == 0)
        {
            podElectricitySource.Play();
        }

        podElectricityRetainCount += 1;
    }

    /// <summary>
    /// Toggle electricity sound when there is no object in room
    /// </summary>
    public void OnPodElectricityStop()
    {
        // The count changes even while sound is disabled, so it stays correct when sound is turned
        // back on.
        podElectricityRetainCount -= 1;

        if (isEnabled && podElectricitySource && podElectricityRetainCount == 0)
        {
            podElectricitySource.Stop();
        }
    }

    private void OnGamePause()
    {
        // stop sound
        if (podElectricitySource && podElectricityRetainCount > 0)
        {
            // Pause does not check isEnabled, so it also pauses a source that is already silent.
            podElectricitySource.Pause();
        }
    }

    private void OnGameResume()
    {
        if (isEnabled && podElectricitySource && podElectricityRetainCount > 0)
        {
            podElectricitySource.Play();
        }
    }

    private void OnGameReset()
    {
        // A reset resumes the loop if objects are still counted.
        if (isEnabled && podElectricitySource && podElectricityRetainCount > 0)
        {
            podElectricitySource.Play();
        }
    }

    #region Methods

    protected override void RegisterEvents()
    {
        base.RegisterEvents();
        EventManager.OnGamePause += OnGamePause;
        EventManager.OnGameResume += OnGameResume;
        EventManager.OnGameReset += OnGameReset;
    }

    protected override void UnregisterEvents()
    {
        base.UnregisterEvents();
        EventManager.OnGamePause -= OnGamePause;
        EventManager.OnGameResume -= OnGameResume;
        EventManager.OnGameReset -= OnGameReset;
    }

    #endregion
}
