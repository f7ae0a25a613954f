/*
 * A level button on the map whose sprite, label font, stars and current-level marker are driven by
 * MapPointData. If Init runs while the point is off screen, the data is parked in tmpPointData and
 * applied later by OnBecameVisible or ForceRender. pointData keeps the last applied state, and
 * SetButton compares against it to skip font and star updates that have not changed. Button
 * presses and visibility changes are reported to the map, and Unlock plays a timed unlock
 * sequence.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;

public class MapPoint : Button
{
    private Map _map;
    
    [SerializeField] private int _level;
    
    /// <summary>
    /// The last state applied; tmpPointData holds a pending state while isPointDataDirty is set.
    /// </summary>
    private MapPoint.MapPointData pointData;
    private MapPoint.MapPointData tmpPointData;
    private bool isPointDataDirty;
    private GameObject currentPointAnim;
    
    public Sprite activeSprite;
    public Sprite passiveSprite;
    public Sprite bossActiveSprite;
    public Sprite bossPassiveSprite;
    public TextMeshPro label;
    public Material standartFontMat;
    public Material bossFontMat;
    public GameObject [] stars = new GameObject[3];
    
    private SpriteRenderer spriteRenderer;
    
    private bool _isVisible;
    
    public int level
    {
        get { return _level; }
    }

    public Color color
    {
        get
        {
            return spriteRenderer.color;
        }
        set
        {
            spriteRenderer.color = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        isDisabled = true;
        // The button starts disabled, with a baseline of standard mode, inactive, not current and
        // zero stars, which the first SetButton compares against.
        pointData = new MapPointData(GameMode.Standard, false, false, 0);
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Init(Map map, bool isActiveLevel, bool isCurrentLevel, GameMode gameMode, int starCount)
    {
        _map = map;
        
        if (_isVisible)
        {
            SetButton(new MapPointData(gameMode, isActiveLevel, isCurrentLevel, starCount));
        }
        else
        {
            tmpPointData = new MapPointData(gameMode, isActiveLevel, isCurrentLevel, starCount);
            isPointDataDirty = true;
        }
    }
    
    private void SetButton(MapPointData data)
    {
        switch (data.mode)
        {
            case GameMode.Standard:
                spriteRenderer.sprite = data.isActive ? activeSprite : passiveSprite;
                break;
            case GameMode.Boss:
                spriteRenderer.sprite = data.isActive ? bossActiveSprite : bossPassiveSprite;
                break;
        }

        // The font material is switched only when the mode changes, so a first call in standard
        // mode keeps the label's existing material.
        if (data.mode != pointData.mode)
        {
            label.fontMaterial = data.mode == GameMode.Standard ? standartFontMat : bossFontMat;    
        }
        
        label.gameObject.SetActive(true);
        // Global Level
        label.text = _level.ToString();

        if (data.starCount != pointData.starCount)
        {
            // One star lights stars[2] alone; other counts fill from the first slot, so 2 lights
            // stars[0] and stars[1] and 0 lights none. Because the baseline is zero, a first call
            // with zero stars leaves the star objects untouched.
            if (data.starCount == 1)
            {
                stars[0].SetActive(false);
                stars[1].SetActive(false);
                stars[2].SetActive(true);
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    stars[i].SetActive(data.starCount > i);    
                }    
            }
            
        }

        // SetCurrentLevel runs before pointData is replaced, because it compares against the old
        // isCurrent and writes the new value itself.
        SetCurrentLevel(data.isCurrent);
 
        isDisabled = !data.isActive;
        pointData = data;
    }

    public void Unlock()
    {
        // Show unlock animation
        GameObject go = Instantiate(_map.assetManager.GetGameObject("Map Point Unlock"));
        // The unlock effect is placed 0.2 above the point and 0.25 toward negative z, in world
        // space.
        Vector3 pos = transform.position;
        pos.y += 0.2f;
        pos.z -= 0.25f;
        go.transform.position = pos;
        
        // Set unlock data
        SetButton(new MapPointData(pointData.mode, true, false, pointData.starCount));
        
        // Set as current level
        HOTweenTools.Invoke(SetAsCurrentLevel, 0.6f, UpdateType.TimeScaleIndependentUpdate);
        
        // The point is first shown unlocked but not current. After 0.6 s it becomes current, and
        // after 1.15 s the map is told the animation has finished. Both timers ignore time scale.
        HOTweenTools.Invoke(OnUnlockAnimDidFinish, 1.15f, UpdateType.TimeScaleIndependentUpdate);

        if (soundManager != null)
        {
            soundManager.Play("New Level Unlock", 1f);
        }
    }

    private void SetAsCurrentLevel()
    {
       SetCurrentLevel(true); 
    }

    private void OnUnlockAnimDidFinish()
    {
        isDisabled = false;
        _map.OnMapPointUnlockAnimDidFinish(this);
    }

    private void SetCurrentLevel(bool current)
    {
        // Returns when the state is unchanged, so at most one marker is created per change to
        // current.
        if (current == pointData.isCurrent)
            return;
        
        pointData.isCurrent = current;

        if (current)
        {
            currentPointAnim = Instantiate(_map.assetManager.GetGameObject("Map Point Current"));
            currentPointAnim.transform.parent = transform;
            currentPointAnim.transform.localPosition = new Vector3(0, -0.17f, 0.1f);
        }
        else
        {
            if (currentPointAnim != null)
            {
                Destroy(currentPointAnim);
                currentPointAnim = null;    
            }
        }
    }

    public void SetLevel(int level)
    {
        _level = level;
        
        if (transform.parent != null)
        {
            name = "Level - " + level;
        }
    }

    void OnBecameVisible()
    {
        _isVisible = true;
        
        if (isPointDataDirty)
        {
            isPointDataDirty = false;
            SetButton(tmpPointData);
        }
        
        // _map is null before Init, so visibility seen that early is recorded but not reported.
        if (_map != null)
            _map.OnPointVisible(this);
    }
    
    void OnBecameInvisible()
    {
        _isVisible = false;
        
        _map.OnPointInvisible(this);
    }

    public void ForceRender()
    {
        if (!isPointDataDirty)
            return;
        
        SetButton(tmpPointData);
        isPointDataDirty = false;
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
        _map.OnMapPointButtonDown(this);
    }
    
    protected override void OnButtonUp(bool byTouch)
    {
        base.OnButtonUp(byTouch);

        // Only releases caused by touch are passed on to the map.
        if (byTouch)
        {
            _map.OnMapPointButtonUp(this);
        }
    }

    private struct MapPointData
    {
        public GameMode mode;
        public bool isActive;
        public bool isCurrent;
        public int starCount;

        public MapPointData(GameMode mode, bool isActive, bool isCurrent, int starCount)
        {
            this.mode = mode;
            this.isActive = isActive;
            this.isCurrent = isCurrent;
            this.starCount = starCount;
        }
    }
}
