#if UNITY_ANDROID
#define MM_UNITY
#endif


using UnityEngine;
using Flush;

public class CNShopSubTab : MonoBehaviour {

    [Header("Linked Objects")]
    public SpriteRenderer tabUp;
    public SpriteRenderer tabDown;

}
