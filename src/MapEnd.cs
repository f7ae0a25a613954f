/*
 * Decorates the end of the map with a localized coming-soon label and with clouds that pulse and
 * drift forever. The label is refreshed whenever the language changes while the object is enabled.
 * Destroy also unsubscribes, and removing a handler that is already gone is harmless.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;
using I2.Loc;

public class MapEnd : MonoBehaviour {
    [Header("Linked Objects")]
    public TextMeshPro label;
    public Transform[] clouds;
    
    void Awake()
    {
        UpdateLabels();
        
        foreach (Transform cloud in clouds)
        {
            SetCloudAnimation(cloud);
        }
    }

    void SetCloudAnimation(Transform cloud)
    {
        // Each cloud gets two independent endless yoyo tweens with random durations: one scales it
        // up to 7.5% larger, and one shifts it up to 0.15 units sideways. The random durations
        // keep the clouds from moving in step.
        HOTween.To(cloud, Random.Range(2f, 4f),
            new TweenParms().Prop("localScale", cloud.localScale * Random.Range(1f, 1.075f))
                .Loops(-1, LoopType.Yoyo));
        
        Vector3 newPosition = cloud.localPosition;
        newPosition.x += Random.Range(-0.15f, 0.15f);
        
        HOTween.To(cloud, Random.Range(3f, 5f),
            new TweenParms().Prop("localPosition", newPosition)
                .Loops(-1, LoopType.Yoyo));
    }
    
    void UpdateLabels()
    {
        label.text = LocalizationManager.GetTermTranslation("MAP/NEW_LEVELS_COMING_SOON");
    }
    
    void OnLanguageChanged()
    {
        UpdateLabels();
    }

    void OnEnable()
    {
        SubscribeEvents();
    }
    
    void OnDisable()
    {
        UnsubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }
    
    #region - Subscribe & UnSubscribe Events
    
    private void SubscribeEvents()
    {
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    private void UnsubscribeEvents()
    {
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }
    
    #endregion
}
