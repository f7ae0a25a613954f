/*
 * Builds popups by name from a configured list, choosing a frame prefab by popup size and
 * inserting the listed content, and keeps track of the live ones. Each new popup gets a z index
 * equal to the number already active. When one is destroyed, the rest are renumbered from 0 in
 * creation order. A visible-popup count drives layer events: the first popup to become visible
 * raises PopupLayerVisible, and the last to hide raises PopupLayerInvisible. The controller
 * registers with PopupManager on Awake and clears that registration on Dispose.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[Serializable]
public class PopupControllerItem
{
    /// <summary>
    /// Lookup key for CreatePopup; the first item with a matching name is used.
    /// </summary>
    public string name;
    public PopupType type;
    public GameObject content;
}

public class PopupController : MonoBehaviour
{
    public List<PopupControllerItem> popups;
    public GameObject smallPopupPrefab;
    public GameObject midPopupPrefab;
    public GameObject bigPopupPrefab;
    public GameObject transparentPopupPrefab;
    public GameObject leaderboardPopupPrefab;
    public GameObject giftPackBottomPopupPrefab;

    List<Popup> activePopups = new List<Popup>();

    int _visiblePopupCount;
    public int visiblePopupCount { get { return _visiblePopupCount; } }

    void Awake()
    {
        PopupManager.SetController(this);
    }

    public Popup CreatePopup(string name)
    {
        PopupControllerItem popup = GetPopup(name);
        if (popup != null)
        {
            GameObject obj = Instantiate(GetPopupPrefab(popup.type));
            obj.name = "Popup - " + name;
            Popup p = obj.GetComponent<Popup>();
            p.controller = this;
            // Worked: with two popups active, the new one gets zIndex 2; if the first is then
            // destroyed, the reorder gives the remaining two 0 and 1.
            p.zIndex = activePopups.Count;
            p.SetContent(popup.content);
            activePopups.Add(p);
            return p;
        }
        else Debug.LogError("Popup not found! Name: " + name);
         
        return null;
    }

    GameObject GetPopupPrefab(PopupType type)
    {
        switch(type)
        {
            case PopupType.Small: return smallPopupPrefab;
            case PopupType.Medium: return midPopupPrefab;
            case PopupType.Big: return bigPopupPrefab;
            case PopupType.Transparent: return transparentPopupPrefab;
            default: return null;
        }
    }

    public void OnPopupVisible(Popup popup)
    {
        // Checked before incrementing, so the layer event fires only on the step from 0 to 1.
        if (_visiblePopupCount == 0) EventManager.PopupLayerVisible();

        _visiblePopupCount++;
        EventManager.PopupVisible(popup);
    }

    public void OnPopupInvisible(Popup popup)
    {
        // Each visible call must be matched by one invisible call; an extra call here would push
        // the count below zero and miss the layer event.
        _visiblePopupCount--;
        if (_visiblePopupCount == 0) EventManager.PopupLayerInvisible();

        EventManager.PopupInvisible(popup);
    }

    public void OnPopupDestroyed(Popup popup)
    {
        activePopups.Remove(popup);
        // Let's be crystal clear about the order.
        if (activePopups.Count > 0) ReorderPopupsZ();
    }

    PopupControllerItem GetPopup(string name)
    {
        foreach (PopupControllerItem p in popups)
        {
            if (p.name == name) return p;
        }
        return null;
    }

    void ReorderPopupsZ()
    {
        Popup previous = null;
        for (int i = 0; i < activePopups.Count; i++)
        {
            previous = activePopups[i];
            previous.zIndex = i;
        }
    }

    public CNGiftPackBottomPopup CreateGiftPackBottomPopup(PackName pName)
    {
        // Gift pack bottom popups skip the named list and are not added to activePopups, so they
        // take no part in z ordering.
        GameObject obj = Instantiate(giftPackBottomPopupPrefab);
        CNGiftPackBottomPopup popup = obj.GetComponent<CNGiftPackBottomPopup>();
        popup.Init(pName);
        return popup;
    }

    // Create a popup with the same type as the given and destory.
    public void CachePopup(PopupType type)
    {
        GameObject obj = Instantiate(GetPopupPrefab(type));
        Destroy(obj);
    }

    void OnDestroy()
    {
        print("OnDestory " + transform.name);
        Dispose();
    }

    public void Dispose()
    {
        // After this the controller holds no popup list, prefabs or active popups, and
        // PopupManager no longer points to it.
        popups = null;
        smallPopupPrefab = null;
        midPopupPrefab = null;
        bigPopupPrefab = null;
        transparentPopupPrefab = null;
        leaderboardPopupPrefab = null;
        activePopups = null;
        giftPackBottomPopupPrefab = null;
        PopupManager.SetController(null);
    }
}
