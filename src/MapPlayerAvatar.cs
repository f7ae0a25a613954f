/*
 * A map avatar that remembers its level and level mode, and whose frame and picture stay hidden
 * until a profile picture arrives.
 */
using UnityEngine;

public class MapPlayerAvatar : PlayerAvatar {
    private int _level;
    private LevelMode _levelMode;
    
    public SpriteRenderer frameRenderer;
    
    public int level
    {
        get { return _level; }
    }
    public LevelMode levelMode
    {
        get { return _levelMode; }
    }

    protected override void Awake() {
        base.Awake();
    }

    public void Init(int level, LevelMode levelMode, string facebookId)
    {
        _level = level;
        _levelMode = levelMode;
        
        // Hide the avatr as default
        SetVisible(false);
        
        base.Init(facebookId, 40, 40);
    }
    
    /// <summary>
    /// Shows the frame and picture as soon as a sprite is delivered, then hands the sprite to the
    /// base avatar.
    /// </summary>
    protected override void SetProfilePicture(Sprite sprite)
    {
        SetVisible(true);
        
        base.SetProfilePicture(sprite);
    }

    private void SetVisible(bool visible)
    {
        frameRenderer.gameObject.SetActive(visible);
        picRenderer.gameObject.SetActive(visible);
    }
}
