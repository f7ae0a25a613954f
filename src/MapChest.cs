/*
 * A map chest that swaps its sprite between opened and closed states. It keeps the map reference
 * passed to Init, which the current-point marker later uses to fetch its prefab from the map's
 * asset manager.
 */
using UnityEngine;

public class MapChest : MonoBehaviour
{
    [SerializeField] private string _id;
    private bool _isOpen;
    private bool _isCurrent;
    private Map _map;
    private GameObject currentPointAnim;
    
    [Header("Linked Objects")]
    public SpriteRenderer spriteRenderer;
    [Header("Sprites")]
    public Sprite spriteOpened;
    public Sprite spriteClosed;

    public string id
    {
        get { return _id; }
    }

    public bool isOpen
    {
        get { return _isOpen; }
    }

    public void Init(bool isOpen, Map map)
    {
        _map = map;
        SetOpen(isOpen);
    }

    public void SetId(string id)
    {
        _id = id;
    }

    public void SetOpen(bool open)
    {
        // When the state is unchanged, the renderer is not touched. A new chest already counts as
        // closed, so Init(false) keeps whatever sprite the renderer had.
        if (_isOpen == open)
            return;
        
        _isOpen = open;
        spriteRenderer.sprite = open ? spriteOpened : spriteClosed;
    }

    private void SetAsCurrent(bool current)
    {
        if (_isCurrent == current)
            return;

        _isCurrent = current;

        // The marker is parented under the chest and offset 0.17 down and 0.1 along z. The else
        // branch destroys it and clears the reference.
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
}
