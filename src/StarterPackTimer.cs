/*
 * Timer that remembers a starter pack id and, once its base time-up handling has run, reports that
 * id through EventManager.StarterPackExpired.
 */
using UnityEngine;

public class StarterPackTimer : Timer 
{
    int _starterPackId;

    public StarterPackTimer(string name, long endTime, int starterPackId) : base(name, endTime)
    {
        _starterPackId = starterPackId;
    }

    public int starterPackId
    {
        get { return _starterPackId; }
    }

    protected override void OnTimeIsUp()
    {
        base.OnTimeIsUp();

        EventManager.StarterPackExpired(_starterPackId);
    }
}
