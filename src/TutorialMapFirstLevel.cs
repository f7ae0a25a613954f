/*
 * Sets up the first-level map tutorial: a tapping hand, a mask with a circle around a position,
 * and a localized label. Each is instantiated once from its prefab as a child at the local origin
 * and reused by later Init calls. Init logs an analytics event and subscribes to log a second one
 * at the next level load. Hide tears all three down and drops the references, so the next Init
 * creates new ones.
 */
using UnityEngine;

public class TutorialMapFirstLevel : MonoBehaviour
{
    #region Header
    [Header("Linked Objects")]
    public GameObject handPrefab;
    public GameObject maskPrefab;
    public GameObject lablePrefab;
    TutorialHand hand;
    TutorialMask mask;
    CNTutorialLable lable;
    #endregion

    #region Methods
    public void Init(Vector3 position, Camera renderCamera)
    {
        if (hand == null)
        {
            hand = Instantiate(handPrefab).GetComponent<TutorialHand>();
            hand.Init(miraTo.Config.sortingLayerNameGUI);
            Transform handContainerTransform = hand.transform;
            handContainerTransform.parent = transform;
            handContainerTransform.localPosition = Vector3.zero;
        }
        // Ignored while the hand is already playing, so a second Init with a new position does not
        // move a running tap.
        hand.StartTapAnimation(position);

        if (mask == null)
        {
            mask = Instantiate(maskPrefab).GetComponent<TutorialMask>();
            Transform maskTransform = mask.transform;
            maskTransform.parent = transform;
            maskTransform.localPosition = Vector3.zero;
        }
        // Background alpha is 0.75 and the circle shrinks to 1.75 units around the position.
        mask.Init(renderCamera, 0.75f, position, 1.75f, miraTo.Config.sortingLayerNameGUI);
        mask.Show(0.25f);

        if (lable == null)
        {
            lable = Instantiate(lablePrefab).GetComponent<CNTutorialLable>();
            Transform lableTransform = lable.transform;
            lableTransform.parent = transform;
            lableTransform.localPosition = Vector3.zero;
        }
        lable.Init(Vector2.zero, "TUTORIAL/GUIDE_START", miraTo.Config.sortingLayerNameGUI);

        Yodo1SDK.CustomEvent("Tutorial_Choose_Level1");
        // The handler unsubscribes itself, so the start event is logged only at the first level
        // load after this call.
        EventManager.OnLevelLoad += LevelLoadStart;

    }

    void LevelLoadStart(int level)
    {
        Yodo1SDK.CustomEvent("Tutorial_Start_Level1");
        EventManager.OnLevelLoad -= LevelLoadStart;
    }

    public void Hide()
    {
        if (hand != null)
        {
            // A stopped tap is no longer playing, so the Destroy call that follows removes the
            // hand immediately.
            hand.Stop(true);
            hand.Destroy();
            hand = null;
        }

        if (mask != null)
        {
            // The mask destroys itself after its 0.2 s fade, so only the reference is cleared
            // here.
            mask.Hide(0.2f);
            mask = null;
        }

        if (lable != null)
        {
            lable.InDestroy();
            lable = null;
        }
    }
    #endregion
}
