/*
 * A roadblock button on the map whose state comes from the data manager for one level mode.
 * UpdateStatus chooses locked, current or unlocked and runs or stops the glow pulse. It enables
 * the button only while current and shows either a stars-earned over stars-required counter or the
 * unlocked sprite. It runs again when this roadblock is unlocked in the same mode or when the
 * level mode button is released.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;

public class MapRoadblock : Button {
    /// <summary>
    /// None is the value of _status before the first UpdateStatus.
    /// </summary>
    public enum MapRoadblockStatus
    {
        None,
        Locked,
        Unlocked,
        Current,
    }
    
    private MapRoadblockStatus _status;
    private LevelMode _levelMode;
    private Sequence glowAnim;
    
    public string roadblockId;
    public Map map;
    
    public TextMeshPro text;
    public SpriteRenderer bgRenderer;
    public Transform glow;
    public Sprite okAvatarSprite;
    public PlayerAvatar[] avatars = new PlayerAvatar[3];
    
    public MapRoadblockStatus status
    {
        get { return _status; }
    }

    public Color color
    {
        get
        {
            return bgRenderer.color;
        }
        set
        {
            bgRenderer.color = value;
        }
    }

    public void InitRoadblock(LevelMode levelMode)
    {
        _levelMode = levelMode;
        
        UpdateStatus();
        UpdateAvatars();
    }

    private void UpdateStatus()
    {
        DataManager dataManager = DataManager.Instance;
        
        // check roadblock status
        MapRoadblockStatus newStatus;
        
        if (dataManager.IsRoadblockUnlocked(roadblockId, _levelMode))
        {
            newStatus = MapRoadblockStatus.Unlocked;
        }
        else
        {
            // The roadblock is current when the last finished level of the main set equals its
            // unlock level in Roadblock.unlockLevels.
            if (dataManager.GetLastFinishedLevel(Level.mainLevelSetName, _levelMode) == Roadblock.unlockLevels[roadblockId])
            {
                newStatus = MapRoadblockStatus.Current;
            }
            else
            {
                newStatus = MapRoadblockStatus.Locked;
            }
        }
        
        // Glow Animation check
        if (newStatus == MapRoadblockStatus.Current)
        {
            StartGlowAnim();        
        }
        else
        {
            // Leaving Current shrinks the glow away with a tween; any other non-current state
            // hides the glow at once.
            if (_status == MapRoadblockStatus.Current)
            {
                StopGlowAnim();    
            }
            else
            {
                glow.gameObject.SetActive(false);
            }
        }

        _status = newStatus;
        // Only the current roadblock can be pressed.
        isDisabled = _status != MapRoadblockStatus.Current;

        if (!dataManager.IsRoadblockUnlocked(roadblockId, _levelMode))
        {
            // The earned count is wrapped in a TextMeshPro colour tag, so 12 earned of 30 shows a
            // coloured 12, then /30.
            string value = "<#00ff00>" + dataManager.GetStarsAmount(_levelMode) + "</color>/" + dataManager.GetRoadblockSettings(roadblockId).stars;
            text.text = value;
        }
        else
        {
            text.transform.gameObject.SetActive(false);
            
            // Set ok avatar
            bgRenderer.sprite = okAvatarSprite;
        }
    }

    /// <summary>
    /// Restarts from scale 1 after killing any earlier sequence, then loops forever: 1 s easing to
    /// 1.1, then 1 s back.
    /// </summary>
    private void StartGlowAnim()
    {
        if (glowAnim != null)
        {
            glowAnim.Kill();
        }
        
        glow.gameObject.SetActive(true);
        glow.transform.localScale = Vector3.one;
        
        var seq1 = HOTween.To(glow, 1f, new TweenParms().Prop("localScale", new Vector3(1.1f, 1.1f, 1)).Ease(EaseType.EaseInOutSine));
        var seq2 = HOTween.To(glow, 1f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseInOutSine));
        
        glowAnim = new Sequence();
        
        glowAnim.Append(seq1);
        glowAnim.Append(seq2);
        
        glowAnim.loops = -1;
        glowAnim.loopType = LoopType.Restart;
        glowAnim.Play();
    }

    private void StopGlowAnim()
    {
        // Does nothing if no pulse is running; otherwise the loop is replaced by a 0.4 s shrink to
        // zero, and the glow is deactivated when it ends.
        if (glowAnim == null)
            return;
        
        glowAnim.Kill();
        glowAnim = null;
        
        HOTween.To(glow, 0.4f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutSine)
            .OnComplete(OnStopGlowAnimDidFinish));
    }

    private void OnStopGlowAnimDidFinish()
    {
        glow.gameObject.SetActive(false);
    }

    private void UpdateAvatars()
    {
        DataManager.Instance.GetRoadblockFriendPasses(roadblockId, _levelMode);
    }

    void OnRendererBecameVisible()
    {
        map.OnRoadblockVisible(this);
    }

    void OnRendererBecameInvisible()
    {
        map.OnRoadblockInvisible(this);
    }
    
    private void OnRoadblockFriendPassReceived(LevelMode levelMode, string aRoadblockId)
    {
        // The event carries a mode and an id, and only a match on both refreshes this roadblock.
        if (_levelMode == levelMode && roadblockId == aRoadblockId)
        {
            UpdateAvatars();    
        }
    }
    
    private void OnRoadblockUnlocked(LevelMode levelMode, string aRoadblockId)
    {
        if (_levelMode == levelMode && roadblockId == aRoadblockId)
        {
            UpdateStatus();
        }
    }

    private void OnLevelModeButtonUp()
    {
        UpdateStatus();
    }

    protected override void SubscribeEvent()
    {
        // These handlers are attached and detached through the base Button's subscribe hooks,
        // which decide when they run.
        base.SubscribeEvent();

        EventManager.OnRoadblockFriendPassReceived += OnRoadblockFriendPassReceived;
        EventManager.OnRoadblockUnlocked += OnRoadblockUnlocked;
        EventManager.OnLevelModeButtonUp += OnLevelModeButtonUp;
    }
    
    protected override void UnsubscribeEvent()
    {
        base.UnsubscribeEvent();
        
        EventManager.OnRoadblockFriendPassReceived -= OnRoadblockFriendPassReceived;
        EventManager.OnRoadblockUnlocked -= OnRoadblockUnlocked;
        EventManager.OnLevelModeButtonUp -= OnLevelModeButtonUp;
    }
}
