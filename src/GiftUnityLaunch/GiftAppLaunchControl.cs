using System;

namespace GiftUnityLaunch
{
    /// <summary>
    /// Where the launch screen hears how GameSetup's login ended.
    /// </summary>
    public class GiftAppLaunchControl : Singleton<GiftAppLaunchControl>
    {
        public Action LoginSuccess;
        public Action LoginFailed;
    }
}
