/*
 * A button with a number badge in red and white, which refreshes its count when it is enabled and
 * whenever either message event fires.
 */
using UnityEngine;

public class MessagesButton : Button {
    public NumberBadge badge;
    
	// Use this for initialization
	protected override void Awake () {
        base.Awake();
        
        badge.SetColors(Color.red, Color.white);
        // The badge starts hidden until a positive count is set.
        badge.gameObject.SetActive(false);
	}

    private void SetBadge(int number)
    {
        // Zero or negative counts hide the badge, and counts of 100 or more show as 99; for
        // example, 150 shows 99.
        badge.gameObject.SetActive(number > 0);
        badge.number = number < 100 ? number : 99;
    }

    public void UpdateBadge()
    {
        int newMessages = 0;
        
        SetBadge(newMessages);
    }
    
    private void OnMessagesUpdated()
    {
        UpdateBadge();
    }
    
    private void OnMessageStatusUpdated()
    {
        UpdateBadge();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateBadge();
    }
    
    protected override void SubscribeEvent()
    {
        base.SubscribeEvent();

        GSEventManager.OnMessagesUpdated += OnMessagesUpdated;
        GSEventManager.OnMessageStatusUpdated += OnMessageStatusUpdated;
    }
    
    protected override void UnsubscribeEvent()
    {
        base.UnsubscribeEvent();
        
        GSEventManager.OnMessagesUpdated -= OnMessagesUpdated;
        GSEventManager.OnMessageStatusUpdated -= OnMessageStatusUpdated;
    }
}
