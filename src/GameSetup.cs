using System;
using GiftUnityApp;
using GiftUnityLaunch;
using GiftUnityNetwork;
using UnityEngine;

/// <summary>
/// Configures the rewards-server client and logs in; the launch control hears the result.
/// </summary>
public static class GameSetup
{
    const string CLIENT_NAME = "stone_blast";

    // Debug builds talk to the development server and send sandbox receipts.
    public static bool InDebugMode
    {
        get { return Debug.isDebugBuild; }
    }

    public static void StartSetup()
    {
        GiftClient.Client.SetClientName(CLIENT_NAME);
        GiftClient.Client.Login(delegate (LoginAPOutput output)
        {
            mNotify(Singleton<GiftAppLaunchControl>.Instance.LoginSuccess);
        }, delegate (NetworkError error)
        {
            Debug.Log(string.Format("GameSetup login failed: {0} {1}", error.code, error.message));
            mNotify(Singleton<GiftAppLaunchControl>.Instance.LoginFailed);
        });
    }

    static void mNotify(Action handler)
    {
        if (handler != null)
        {
            handler();
        }
    }
}
