using UnityEngine;

/// <summary>
/// The life bar cell in the bottom row of the game board, laid out with the row's buttons.
/// </summary>
public class CNLifeBar : MonoBehaviour
{
    public void SetPostionAndScale(Vector3 position, float scale)
    {
        transform.localPosition = position;
        transform.localScale = new Vector3(scale, scale, 1);
    }
}
