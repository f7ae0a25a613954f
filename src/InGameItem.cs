/*
 * Serializable runtime state of one in-game item: a count and a fill start time, plus a link to
 * its settings that is not serialized. Linking settings also registers this item on them, so that
 * settings changes can raise an event carrying this item. _Change overwrites the state and
 * notifies EventManager unless silenced.
 */
using UnityEngine;

[System.Serializable]
public class InGameItem
{
    public int count
    {
        get { return _count; }
    }

    public long fillStartTime
    {
        get { return _fillStartTime; }
    }

    public InGameItemSettings settings
    {
        get { return _settings; }
    }


    [SerializeField]
    int _count;
    [SerializeField]
    long _fillStartTime;
    /// <summary>
    /// This field is not serialized, so after deserialization it stays null until _SetSettings is
    /// called again.
    /// </summary>
    [System.NonSerialized]
    InGameItemSettings _settings;

    public InGameItem(int count, long fillStartTime, InGameItemSettings settings)
    {
        // Negative counts are clamped to 0 only here. _Change stores its count as given and clamps
        // only the time.
        if (count < 0)
        {
            count = 0;
        }

        _count = count;
        _fillStartTime = fillStartTime;

        if (settings != null)
        {
            _SetSettings(settings);
        }
    }

    public void _Change(int count, long fillStartTime, bool silence = false)
    {
        _count = count;
        if (fillStartTime < 0)
        {
            fillStartTime = 0;
        }
        _fillStartTime = fillStartTime;

        if (!silence)
        {
            EventManager.InGameItemChanged(this);
        }
    }

    public void _SetSettings(InGameItemSettings settings)
    {
        settings._SetInGameItem(this);
        _settings = settings;
    }
}
