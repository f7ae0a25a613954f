/*
 * Plays named background music on a single AudioSource, keeping one instance across scenes and
 * destroying any duplicate. Play looks the clip up in the inspector-set list and can fade volume
 * in from 0 with a HOTween tween on the public _volume field; Stop can fade back to 0 before
 * stopping. SetVolume keeps _volume as the wanted level even while muted, so Mute and UnMute can
 * drop and restore the source volume. The on/off setting starts from DataManager and then follows
 * OnMusicStatusChanged events.
 */
using UnityEngine;
using Holoville.HOTween;

public class MusicManager : MonoBehaviour
{
    [System.Serializable]
    public struct MusicItem
    {
        public string name;
        public AudioClip sound;
    }

    /// <summary>
    /// Searched in order by name, and the first matching entry's clip is used; a name with no entry
    /// makes Play return without changing the clip.
    /// </summary>
    public MusicItem[] musics;

    private AudioSource source;

	private static MusicManager _instance;
    private float defaultVolume;

    private bool isEnabled = true;
    private bool isMuted = false;
    /// <summary>
    /// HOTween tweens this field by the string "_volume" in Play and Stop, so renaming it breaks
    /// both fades.
    /// </summary>
    [System.NonSerialized]
    public float _volume; // used for tweening
    private string playingMusicName;


    public static MusicManager Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            Init();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Init()
    {
        DontDestroyOnLoad(transform.gameObject);

        source = GetComponent<AudioSource>();
        defaultVolume = source.volume;

		isEnabled = DataManager.Instance.isMusicEnabled;
    }

    public void Play(string name, float volume = -1f, float fadeInDuration = 0f)
    {

        if (name == null || playingMusicName == name)
        {
            return;
        }

        playingMusicName = name;

        AudioClip clip = GetMusic(name);
        if (clip == null)
        {
            return;
        }
        
        // Stops any fade on this object first, so a pending fade-out cannot reach
        // OnFadeOutDidFinish and stop the new clip.
        HOTween.Kill(this);
        source.clip = clip;


        // Example: Play("menu") uses defaultVolume, while Play("menu", 0.5f, 2f) starts at 0 and
        // reaches 0.5 after 2 seconds.
        var targetVolume = (volume == -1f) ? defaultVolume : volume;

        // With music disabled, the clip and volume are set but not played; enabling later through
        // OnMusicStatusChanged starts it.
        if (!isEnabled)
        {
            SetVolume(targetVolume);
            return;
        }

        if (fadeInDuration == 0)
        {
            SetVolume(targetVolume);
            source.Play();
        }
        else
        {
            // The fade starts from 0 and HOTween raises _volume to the target while the clip
            // plays.
            SetVolume(0);
            source.Play();

            HOTween.To(this, fadeInDuration,
                        new TweenParms().Prop("_volume", targetVolume)
                            .OnUpdate(UpdateVolume));
        }
    }

    public void Stop(float fadeOutDuration = 0f)
    {
        // Music is stopped or is not playing
        if (playingMusicName == null)
        {
            return;
        }

        if (!isEnabled)
        {
            playingMusicName = null;
            return;
        }

        if (fadeOutDuration == 0)
        {
            source.Stop();
            playingMusicName = null;
        }
        else
        {
            HOTween.To(this, fadeOutDuration,
                        new TweenParms().Prop("_volume", 0)
                            .OnUpdate(UpdateVolume)
                            .OnComplete(OnFadeOutDidFinish));
        }
    }


    private void UpdateVolume()
    {
        SetVolume(_volume);
    }


    private void SetVolume(float volume)
    {
        _volume = volume;
        // While muted, only _volume changes, so UnMute can restore the level reached by a fade
        // that ran during the mute.
        if (!isMuted)
        {
            source.volume = volume;
        }
    }

    public void Mute()
    {
        if (isMuted)
        {
            return;
        }

        isMuted = true;
        source.volume = 0;
    }

    public void UnMute()
    {
        if (!isMuted)
        {
            return;
        }

        isMuted = false;
        source.volume = _volume;
    }


    private void OnFadeOutDidFinish()
    {
        source.Stop();
        playingMusicName = null;
    }


    private AudioClip GetMusic(string name)
    {
        foreach (MusicItem item in musics)
        {
            if (item.name == name)
            {
                return item.sound;
            }
        }

        return null;
    }

    public void SetPitch(float value, float fadeDuration = 0f)
    {
        if (fadeDuration == 0)
        {
            source.pitch = value;
        }
        else
        {
            // This tween targets the AudioSource, not this object, so HOTween.Kill(this) in Play
            // does not stop it.
            HOTween.To(source, fadeDuration, new TweenParms().Prop("pitch", value));
        }
    }

    private void OnMusicStatusChanged(bool enabled)
    {
        if (enabled && playingMusicName != null)
        {
            source.Play();
        }
        else if (!enabled && playingMusicName != null)
        {
            source.Stop();
        }

        isEnabled = enabled;
    }

    // Lifecycle hooks
    private void OnEnable()
    {
        EventManager.OnMusicStatusChanged += new EventManager.AudioAction(OnMusicStatusChanged);
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
        // Only the registered instance clears the static reference, so destroying a duplicate in
        // Awake leaves Instance intact.
        if (_instance == this)
        {
            Dispose();
        }
    }

    private void UnregisterEvents()
    {
        EventManager.OnMusicStatusChanged -= new EventManager.AudioAction(OnMusicStatusChanged);
    }

    private void Dispose()
    {
        _instance = null;
    }
}
