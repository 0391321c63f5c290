// Stands in for the GiftVideoAds rewarded-video SDK: a video is always ready and is watched to its reward 1 s after it starts.
using UnityEngine;

namespace GiftVideoAds
{
    /// <summary>
    /// The network that served a video; here only this stand-in.
    /// </summary>
    public enum GiftVideoAdType
    {
        Simulated
    }

    public delegate void GiftVideoWillPlayHandler(GiftVideoAdType platform, string placementId, string errorMsg);
    public delegate void GiftVideoDidFinishHandler(GiftVideoAdType platform, string placementId, bool hasReward);

    public class GiftVideoAdsHelper : Singleton<GiftVideoAdsHelper>
    {
        private GiftVideoWillPlayHandler mWillPlayHandler;
        private GiftVideoDidFinishHandler mDidFinishHandler;

        public bool IsVideoReady(string placementKey)
        {
            return true;
        }

        public void SetVideoWillPlayHandler(GiftVideoWillPlayHandler handler)
        {
            mWillPlayHandler = handler;
        }

        public void SetVideoDidFinishHandler(GiftVideoDidFinishHandler handler)
        {
            mDidFinishHandler = handler;
        }

        /// <summary>
        /// The will-play handler hears at once (no error); the finish handler, with the reward,
        /// 1 s later. The stand-in's ad unit is named by its placement key.
        /// </summary>
        public void PlayVideo(string placement, string placementKey)
        {
            Debug.Log("GiftVideoAds play video at " + placement + " (" + placementKey + ")");
            if (mWillPlayHandler != null)
            {
                mWillPlayHandler(GiftVideoAdType.Simulated, placementKey, null);
            }
            MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
            {
                Debug.Log("GiftVideoAds video at " + placement + " watched, rewarded");
                if (mDidFinishHandler != null)
                {
                    mDidFinishHandler(GiftVideoAdType.Simulated, placementKey, true);
                }
            }, 1f);
        }
    }
}
