using UnityEngine;

/// <summary>
/// Show activates the shield before placing it. Move and Hide only touch the position or active
/// state.
/// </summary>
public class FingerShield : MonoBehaviour
{
    public void Show(Vector3 position)
    {
        gameObject.SetActive(true);
        transform.position = position;
    }

    /// <summary>
    /// Move shield's position
    /// </summary>
    /// <param name="position"></param>
    public void Move(Vector3 position)
    {
        transform.position = position;
    }

    /// <summary>
    /// hide shield
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Emitted by animation when the shield considered as touch
    /// </summary>
    public void Collided()
    {
    }

    /// <summary>
    /// Emitted by animation when the shield was completely hidden
    /// </summary>
    public void Broke()
    {
        // Reaching the end of the break animation deactivates the shield, the same as Hide.
        gameObject.SetActive(false);
    }
}
