// Stands in for the GiftAdsShow SDK: the ad after a finished stage is always shown and watched 1 s later.
using System;
using UnityEngine;

namespace GiftAdsShow
{
    public class GiftAdsShowManager : Singleton<GiftAdsShowManager>
    {
        /// <summary>
        /// Shows the stage-end ad; the callback gets true on the later frame the ad ends.
        /// </summary>
        public void ShowAdAfterFinishStage(string placement, int level, Action<bool> callback)
        {
            Debug.Log("GiftAdsShow show ad at " + placement + " after level " + level);
            MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
            {
                Debug.Log("GiftAdsShow ad at " + placement + " watched");
                if (callback != null)
                {
                    callback(true);
                }
            }, 1f);
        }
    }
}
