// Stands in for the GiftInterstitialAds SDK: an interstitial is always ready and is dismissed 1 s after it shows.
using UnityEngine;

namespace GiftInterstitialAds
{
    public delegate void GiftInterstitialDidDismissHandler(string platform, string placementKey, string placementId);

    public class GiftInterstitialHelper : Singleton<GiftInterstitialHelper>
    {
        /// <summary>
        /// The network that serves interstitials here: this stand-in.
        /// </summary>
        public const string PLATFORM = "simulated";
        private GiftInterstitialDidDismissHandler mDidDismissHandler;

        public bool IsInterstitialReady(string placementKey)
        {
            return true;
        }

        public void SetInterstitialDidDismissHandler(GiftInterstitialDidDismissHandler handler)
        {
            mDidDismissHandler = handler;
        }

        /// <summary>
        /// The dismiss handler hears 1 s later. The stand-in's ad unit is named by its placement key.
        /// </summary>
        public void ShowInterstitial(string placement, string placementKey)
        {
            Debug.Log("GiftInterstitialAds show interstitial at " + placement + " (" + placementKey + ")");
            MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
            {
                Debug.Log("GiftInterstitialAds interstitial at " + placement + " dismissed");
                if (mDidDismissHandler != null)
                {
                    mDidDismissHandler(PLATFORM, placementKey, placementKey);
                }
            }, 1f);
        }
    }
}
