/*
 * Popup content lifecycle: entering the screen, visible, exiting, then invisible.
 */
using UnityEngine;

public enum PopupContentStatus
{
    WillEnterScreen,
    Visible,
    WillExitScreen,
    Invisible
}
