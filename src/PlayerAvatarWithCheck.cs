/*
 * Adds a check mark to PlayerAvatar; it is shown after an id-based Init and hidden on Clear.
 */
using UnityEngine;

public class PlayerAvatarWithCheck : PlayerAvatar {
    
    [Header("Check Objects")]
    public GameObject check;

    public override void Init(string facebookId, int width, int height)
    {
        base.Init(facebookId, width, height);
        check.SetActive(true);
    }

    public override void Clear()
    {
        base.Clear();
        check.SetActive(false);
    }
}
