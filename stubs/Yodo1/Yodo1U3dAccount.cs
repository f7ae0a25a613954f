// Stand-in for the Yodo1 Unity SDK's accounts: no sign-in service, so login answers "not signed in" (code 0, no user) through the login delegate.
using UnityEngine;

public static class Yodo1U3dAccount
{
	public static void login(int loginType, string extra)
	{
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.loginDelegate != null) Yodo1U3dSDK.loginDelegate(0, null); });
	}

	public static void changeAccount(int loginType, string extra) { login(loginType, extra); }

	public static void logout()
	{
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.logoutDelegate != null) Yodo1U3dSDK.logoutDelegate(0); });
	}

	public static void registUsername(string username, string password) { Debug.Log("Yodo1U3dAccount: no account service, " + username + " not registered"); }

	public static void submitUser(Yodo1U3dUser user) { Debug.Log("Yodo1U3dAccount submitUser " + user.PlayedId); }
}
