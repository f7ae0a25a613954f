using Holoville.HOTween;
using UnityEngine;


/// <summary>
/// Control the behavior of energy button.
/// </summary>
public class EnergyButton : GameBoardButton
{
    #region Prefab reference

    /// <summary>
    /// Game object at badge
    /// </summary>
    public GameObject badge;

    /// <summary>
    /// Label for showing "full" or energy count
    /// </summary>
    public TMPro.TextMeshPro badgeLabel;

    /// <summary>
    /// Bar prefab
    /// </summary>
    public GameObject energyBarPrefab;

    /// <summary>
    /// Prefab for showing energy lose count
    /// </summary>
    public GameObject energyLoseCountPrefab;

    private InGameItem energyItem;

    private Animator animator;

    /// <summary>
    /// The value -1 means nothing is shown yet, so the first SetEnegry call from Awake does not
    /// take the unchanged-value early return.
    /// </summary>
    private int energy = -1;

    // energy count
    private int major = -1;


    // bars in circle
    private int minor = -1;

    /// <summary>
    /// This is the number of bars in the ring, taken from basicSettings.energyUnit.
    /// </summary>
    private int maxMinor;


    // toggle animation when animation is playing.
    private bool isPlaying = false;

    //  bufferring an animation value
    private int nextEnergyValue = -1;

    // bufferring energy value for newEnergy animation
    private int majorValueForAnim = -1;

    /// <summary>
    /// Bar colors
    /// </summary>
    private readonly Color barColor = new Color(0.91f, 0.62f, 0.13f, 1);

    /// <summary>
    /// The space between bars
    /// </summary>
    private readonly float barSpace = 6;

    private bool isPressed;

    // bars in round
    private GameObject[] bars;

    // material arrary for color changing
    private Material[] barMaterials;

    private DataManager dataManager;

    #endregion

    #region Life Cycle

    /// <summary>
    /// The order matters here. base.Awake must run first because GameBoardButton records the shadow
    /// scale there. InitBars must run before SetEnegry, which shows or hides the bars without
    /// animation.
    /// </summary>
    protected override void Awake()
    {
        // get energy item
        base.Awake();

        dataManager = DataManager.Instance;
        energyItem = dataManager.energyItem;
        animator = GetComponent<Animator>();
        maxMinor = dataManager.basicSettings.energyUnit;
        InitBars(maxMinor);
        SetEnegry(energyItem.count, false);
    }

    // create bars based on maxMinor count.
    private void InitBars(int count)
    {
        bars = new GameObject[count];
        barMaterials = new Material[count];
        // calculate bar angle - 충전바
        float barAngle = (360 - barSpace * maxMinor) / maxMinor;
        // Each bar spans barAngle degrees, followed by a barSpace gap. For example, 5 bars with a
        // 6° gap give (360 - 30) / 5 = 66°, so bar i covers 72i to 72i + 66.
        float startAngle = 0;
        for (int i = 0; i < count; i++)
        {
            GameObject bar = Instantiate(energyBarPrefab);
            bar.name = "Bar " + (i + 1);
            bars[i] = bar;
            Transform barTransform = bar.transform;
            barTransform.parent = transform;
            // The negative z places the bars in front of the button face.
            barTransform.localPosition = new Vector3(0, 0, -0.1f);

            // Renderer.material gives each bar its own material instance, so bars can fade
            // independently.
            barMaterials[i] = bar.GetComponent<Renderer>().material;
            barMaterials[i].color = barColor;
            BuildCircleMesh mesh = bar.GetComponent<BuildCircleMesh>();

            mesh.startAngle = startAngle;
            mesh.endAngle = startAngle + barAngle;
            startAngle += barSpace + barAngle;
        }
    }

    // add an given added value
    private void AddEnergyAnim(int newEnergy)
    {
        // looks like animation is playing
        // store the newEnergy and will call setEnergy after animation.
        if (isPlaying)
        {
            // Only the latest value is kept. Values that arrive while an animation is still
            // running are skipped.
            nextEnergyValue = newEnergy;
        }
        else
        {
            // set new energy and show with animation
            SetEnegry(newEnergy);
        }
    }

    // set new energy value and show with animation if needed
    private void SetEnegry(int newEnergy, bool withAnimation = true)
    {
        if (newEnergy == energy)
        {
            return;
        }

        int newMajor;
        int newMinor;

        Energy.GetEnergyCounts(newEnergy, out newMajor, out newMinor);

        // displaying mode changed if animation is played
        if (withAnimation)
        {
            isPlaying = true;
        }

        // show state when animation is not played
        if (!withAnimation)
        {
            // Without animation, a major of 0 is shown as "1" with an empty ring.
            if (newMajor == 0)
            {
                newMajor = 1;
                newMinor = 0;
            }

            badgeLabel.text = newMajor.ToString();
            for (int i = 0; i < bars.Length; i++)
            {
                bars[i].SetActive(i < newMinor);
            }
        }
        else if (newEnergy < energy)
        {
            // If the major is unchanged, only the bars between newMinor and minor fade out.
            // Otherwise the whole ring empties and refills.
            if (newMajor == major)
            {
                ShowMinorLostAnim(newMinor, minor);
            }
            else if (major != newMajor)
            {
                ShowMajorLostAnim(newMajor, major, newMinor, minor);
            }
            else
            {
                ShowMinorLostAnim(0, minor);
            }
        }
        else
        {
            // new energy value is greater than current
            if (major < newMajor)
            {
                ShowMajorWinAnim(newMajor, newMinor);
            }
            else
            {
                // Same major with more bars means the extra bars fade in with no extra delay.
                ShowMinorFillAnim(newMinor, minor, 0);
            }
        }

        // State is stored at once, even though tweens are still running. Later calls compare
        // against these new values.
        energy = newEnergy;
        major = newMajor;
        minor = newMinor;
    }

    // show minor fill animation and trigger the win animation.
    private void ShowMajorWinAnim(int newMajor, int newMinor)
    {
        // show minorFillAnim
        int fromMinor = minor;
        if (newMinor < minor)
        {
            for (int i = 0; i < minor; i++)
            {
                bars[i].SetActive(false);
            }

            fromMinor = 0;
        }

        ShowMinorFillAnim(newMinor, fromMinor, 0.3f);
        // The badge text does not change here. The animation's OnChangeMajorValue event applies
        // majorValueForAnim.
        animator.SetTrigger("Win");

        majorValueForAnim = newMajor;
    }

    // show lose anim when major count changed
    private void ShowMajorLostAnim(int newMajor, int oldMajor, int newMinor, int oldMinor)
    {
        // hide all bars
        ShowMinorLostAnim(0, oldMinor);
        // The 1s delay lets the old bars fade out before the new ones start filling.
        ShowMinorFillAnim(newMinor, 0, 1f);
        animator.SetTrigger("Lose");
        majorValueForAnim = newMajor;
    }

    // show lose animation of minor.
    private void ShowMinorLostAnim(int newMinor, int oldMinor)
    {
        // Bars fade from the highest index down to newMinor. Only the tween for bar newMinor
        // carries the "last" flag that ends the animation.
        for (int i = oldMinor - 1; i >= newMinor; i--)
        {
            // The bar snaps to white, then fades to transparent white after 0.2s.
            barMaterials[i].color = Color.white;
            TweenParms parms = new TweenParms();
            parms.Delay(0.2f);
            parms.Prop("color", new Color(1, 1, 1, 0));
            parms.OnComplete(OnMinorLostAnimDidFinish, bars[i], i == newMinor);
            HOTween.To(barMaterials[i], 0.5f, parms);
        }
    }


    private void OnMinorLostAnimDidFinish(TweenEvent e)
    {
        // The index order of e.parms must match the arguments given to OnComplete: the bar, then
        // the "last" flag.
        GameObject bar = (GameObject)e.parms[0];
        bar.SetActive(false);
        if ((bool) e.parms[1])
        {
            OnEnergyAnimDidFinish();
        }
    }


    // show fill animation of minor.
    private void ShowMinorFillAnim(int newMinor, int oldMinor, float delay)
    {
        // Even with nothing to fill, finishing is signalled so any buffered value is played or
        // isPlaying is released.
        if (newMinor == oldMinor)
        {
            OnEnergyAnimDidFinish();
            return;
        }

        for (int i = oldMinor; i < newMinor; i++)
        {
            TweenParms parms = new TweenParms();
            // The start is staggered by 0.05s per bar index. For example, with delay 0.3, bar 2
            // starts at 0.4s.
            parms.Delay(delay + i * 0.05f);
            parms.Prop("color", barColor);

            // On start the bar is activated and made fully transparent in barColor, so it fades in
            // from alpha 0.
            parms.OnStart(OnMinorFillAnimStart, bars[i], barMaterials[i]);

            if (i == newMinor - 1)
            {
                parms.OnComplete(OnEnergyAnimDidFinish);
            }

            HOTween.To(barMaterials[i], 0.35f, parms);
        }
    }

    private void OnMinorFillAnimStart(TweenEvent e)
    {
        GameObject bar = (GameObject)e.parms[0];
        bar.SetActive(true);
        Material barMat = (Material)e.parms[1];
        Color newBarColor = barColor;
        newBarColor.a = 0;
        barMat.color = newBarColor;
    }

    #endregion

    #region Button Click

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
        // The press is remembered so the shop opens only for a release that follows a press on
        // this button.
        isPressed = true;
    }

    protected override void OnButtonUp(bool byTouch)
    {
        base.OnButtonUp(byTouch);
        if (isPressed && byTouch)
        {
            isPressed = false;

            Popup popup = PopupManager.CreateEnergyBuyBigPopup("EnergyButton");
            popup.Show(true, true);
        }
    }

    #endregion

    #region Animation Callback

    // emitted by animation when the time showing minor 0 + time showing new major
    private void OnChangeMajorValue()
    {
        // The value -1 means no label change is pending. It is reset after use so repeated
        // animation events do not rewrite the label.
        if (majorValueForAnim != -1)
        {
            badgeLabel.text = majorValueForAnim.ToString();
        }

        majorValueForAnim = -1;
    }

    // emitted by animation when the time showing minor 0 + time showing new major
    private void OnMajorLoseCount()
    {
        if (majorValueForAnim != -1)
        {
            badgeLabel.text = majorValueForAnim.ToString();
        }

        majorValueForAnim = -1;

        GameObject asset = Instantiate(energyLoseCountPrefab);
        Vector3 position = transform.position;
        // The spawned counter sits 0.2 in front of the button.
        position.z -= 0.2f;
        asset.transform.position = position;
    }

    #endregion

    #region Event Callback

    // called when energy item was changed - animation will start at this point
    private void OnInGameItemChanged(InGameItem item)
    {
        if (item.settings.key == InGameItemKeys.GetEnergyKey())
        {
            AddEnergyAnim(item.count);
        }
    }

    // called after animation was completed. 
    private void OnEnergyAnimDidFinish()
    {
        // there is buffered animation want to be played - see AddEnergyAnim
        if (nextEnergyValue != -1 && nextEnergyValue != energy)
        {
            // new animation playing
            SetEnegry(nextEnergyValue);
            nextEnergyValue = -1;
        }
        else
        {
            nextEnergyValue = -1;
            isPlaying = false;
        }
    }

    #endregion

    #region Life cycle

    // Clean up kill tweens created by barMaterials (by colorTween)
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Tweens on the bar materials are killed so their callbacks do not run against destroyed
        // bars.
        foreach (var barMaterial in barMaterials)
        {
            HOTween.Kill(barMaterial);
        }
    }

    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();
        // This subscription is removed again in UnsubscribeEvent.
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
    }

    protected override void UnsubscribeEvent()
    {
        base.UnsubscribeEvent();
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
    }
}
