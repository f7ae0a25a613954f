/*
 * Star states, with Normal as the zero default.
 */
using UnityEngine;

public enum StarStatus
{
    Normal,
    Freezed,
    Kicked,
    Changing // [#night] 小怪经过伏击点动画开始到到达目的地动画的瞬间之间的状态,这种情况下不会attack玩家
}
