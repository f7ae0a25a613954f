/*
 * Ninja-mode map tutorial. It logs an analytics event and then shows a tapping hand and a masked
 * circle at a position. Each object is created once from its prefab as a child of this object and
 * reused until Hide clears the references.
 */
using UnityEngine;

public class TutorialMapNinjaMode : MonoBehaviour
{
    #region Header
    [Header("Linked Objects")]
    public GameObject handPrefab;
    public GameObject maskPrefab;
    TutorialHand hand;
    TutorialMask mask;
    #endregion

    #region Methods
    public void Init(Vector3 position, Camera renderCamera)
    {
        Yodo1SDK.CustomEvent("Tutorial_Master_Level1");

        if (hand == null)
        {
            hand = Instantiate(handPrefab).GetComponent<TutorialHand>();
            hand.Init(miraTo.Config.sortingLayerNameGUI);
            Transform handContainerTransform = hand.transform;
            handContainerTransform.parent = transform;
            handContainerTransform.localPosition = Vector3.zero;
        }
        hand.StartTapAnimation(position);

        if (mask == null)
        {
            mask = Instantiate(maskPrefab).GetComponent<TutorialMask>();
            Transform maskTransform = mask.transform;
            maskTransform.parent = transform;
            maskTransform.localPosition = Vector3.zero;
        }
        mask.Init(renderCamera, 0.75f, position, 1.75f, miraTo.Config.sortingLayerNameGUI);
        mask.Show(0.25f);
    }

    public void Hide()
    {
        if (hand != null)
        {
            // Only Stop(true) runs here, so the hand is destroyed later, when OnHandAnimDidFinish
            // runs, not immediately.
            hand.Stop(true);
            hand = null;
        }

        if (mask != null)
        {
            mask.Hide(0.2f);
            mask = null;
        }
    }
    #endregion
}
