/*
 * Plays named one-shot clips through the AudioSource on its own GameObject and stays silent while
 * sound is disabled. The last instance to run Awake becomes the static Instance; it reads the
 * sound setting from DataManager, then follows EventManager.OnSoundStatusChanged while enabled.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    protected AudioSource source;

    [System.Serializable]
    public struct SoundItem
    {
        public string name;
        public AudioClip sound;
    }
    public SoundItem[] sounds;

    protected bool isEnabled = true;

    void Awake()
    {
        _instance = this;

        source = GetComponent<AudioSource>();

        isEnabled = DataManager.Instance.isSoundEnabled;
    }

    void OnSoundStatusChanged(bool enabled)
    {
        isEnabled = enabled;
    }

    void OnEnable()
    {
        RegisterEvents();
    }

    void OnDisable()
    {
        // OnDisable and OnDestroy both unsubscribe; removing a handler that is not subscribed
        // leaves the delegate unchanged.
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    #region PUBLIC METHODS

    //---------------------------------------------------
    // Public Play Methods
    //---------------------------------------------------

    public void Play(string name, float volume = 1)
    {
        if (!isEnabled)
            return;

        Play(GetSound(name), volume);

    }

    public void Play(AudioClip audio, float volume = 1)
    {
        if (!isEnabled || audio == null)
            return;

        // PlayOneShot lets clips overlap on the one source, with volume scaling the source volume.
        source.PlayOneShot(audio, volume);
    }

    public AudioClip GetSound(string name)
    {
        // Linear search where the first entry with the name wins; an unknown name gives null,
        // which Play ignores.
        for (int i = 0; i < sounds.Length; i++)
        {
            if (sounds[i].name == name)
                return sounds[i].sound;
        }

        return null;
    }

    #endregion

    #region EVENTHANDLER METHODS
    protected virtual void RegisterEvents()
    {
        EventManager.OnSoundStatusChanged += OnSoundStatusChanged;
    }

    protected virtual void UnregisterEvents()
    {
        EventManager.OnSoundStatusChanged -= OnSoundStatusChanged;
    }
    #endregion

    #region STATIC
    private static SoundManager _instance;

    public static SoundManager Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion
}
