/*
 * Shows a number on a pill-shaped badge whose middle piece stretches to fit the label, with the
 * two end caps moved to its edges. Awake measures the three pieces once and draws 0; the number
 * setter redraws only when the value changes.
 */
using UnityEngine;
using TMPro;

public class NumberBadge : MonoBehaviour
{
    float leftW;
    float rightW;
    float midW;

    int _number;
    
    [Header("Linked Objects")]
	public TextMeshPro label;
    public SpriteRenderer bgLeft;
    public SpriteRenderer bgRight;
    public SpriteRenderer bgMid;

    void Awake()
    {
        leftW = bgLeft.bounds.size.x;
        rightW = bgRight.bounds.size.x;
        midW = bgMid.bounds.size.x;

        // _number is already 0, so assigning number = 0 would not redraw; this call draws the
        // first state.
        SetNumber(0);
    }

    public int number
    {
        get { return _number; }
        set
        {
            if (_number != value)
            {
                _number = value;
                SetNumber(value);
            }
        }
    }

    public void SetColors(Color bgColor, Color labelColor)
    {
        bgRight.color = bgLeft.color = bgMid.color = bgColor;
        label.color = labelColor;
    }

    void SetNumber(int number)
    {
        // Update label.
        label.text = number.ToString();

        // Update width.
        float labelW = Ixtefen.Utils.GetTextWidth(label, true);
        float total = leftW * 0.25f + rightW * 0.25f + midW;
        // Scale is label width over the middle width plus a quarter of each cap, never below 1;
        // e.g. label 2, caps 0.4, middle 1 gives total 1.2 and scale about 1.67.
        float newScale = total > 0 ? Mathf.Max(labelW / total, 1) : 0;
        bgMid.transform.localScale = new Vector3(newScale, 1, 1);
        float px = midW * newScale;

        Vector3 tempPos;
        tempPos = bgLeft.transform.localPosition;
        // The 0.01 offsets make each cap overlap the middle slightly.
        tempPos.x = -px * 0.5f - leftW * 0.5f + 0.01f;
        bgLeft.transform.localPosition = tempPos;

        tempPos = bgRight.transform.localPosition;
        tempPos.x = px * 0.5f + rightW * 0.5f - 0.01f;
        bgRight.transform.localPosition = tempPos;
    }
}
