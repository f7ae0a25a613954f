/*
 * Login state: Unknown is the zero default, otherwise logged in or logged out.
 */
using UnityEngine;

public enum LoginStatus
{
    Unknown,
    LoggedIn,
    LoggedOut
}
