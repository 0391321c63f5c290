/*
 * Runs the remove-ads popup. Closing logs a click and closes the window. Buying, allowed only when
 * the IAP helper is ready, logs the click, shows a spinning loader and asks StoneBlastIAPManager
 * to remove ads; the result hides the loader and then either closes the window or shows an error
 * image for two seconds. isForceShow picks the prefix of the logged labels.
 */
using DG.Tweening;
using MTDev;
using StoneBlast;
using UMPSDK;
using UnityEngine;
using UnityEngine.UI;

namespace StoneBlast
{
    public class StoneBlastNoAdsView : MonoBehaviour
    {

        [SerializeField]
        private Button closeBtn;
        [SerializeField]
        private Button buyBtn;

        [SerializeField]
        Image loadingImage;

        [SerializeField]
        Image errorMessageImage;
        private void Start()
        {
            // Both overlays start hidden and appear only during or after a purchase.
            loadingImage.gameObject.SetActive(false);
            errorMessageImage.gameObject.SetActive(false);
        }
        public bool isForceShow = false;

        public void OnCloseClick()
        {
            WindowManagerV2.CloseView(ViewKey.noAdsView);
            Singleton<EventLogger>.Instance.LogEvent("click_no_ads_windows", "action", (isForceShow ? "force_show_" : "no_ads_button_") + "close");
        }
        public void OnPurchaseNoAd()
        {
            // When the store is not ready the tap does nothing: no event is logged and no loader
            // appears.
            if (!Singleton<GiftUnityIAP.GiftIAPHelper>.Instance.IsReadyForPurchase)
            {
                return;
            }

            Singleton<EventLogger>.Instance.LogEvent("click_no_ads_windows", "action", (isForceShow ? "force_show_" : "no_ads_button_") + "buy");

            loadingImage.gameObject.SetActive(true);
            // Spins the spinner 90 degrees every 0.25 s with no end; it is killed and hidden when
            // the result arrives.
            loadingImage.transform.GetChild(0).GetComponent<RectTransform>().DORotate(new Vector3(0, 0, -90), 0.25f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
            StoneBlastIAPManager.Instance.RemoveAd((bool success, string msg) =>
           {
               // A failed purchase is logged with the store message appended to the label.
               Singleton<EventLogger>.Instance.LogEvent("buy_no_ads", "result", success ? "no_ads" : "no_ads_" + msg);
               loadingImage.transform.GetChild(0).DOKill();
               loadingImage.gameObject.SetActive(false);
               if (!success)
               {
                   //购买失败，显示失败信息
                   errorMessageImage.gameObject.SetActive(true);
                   // The error text is this fixed word, not the store message.
                   errorMessageImage.GetComponentInChildren<Text>().text = "unknown";
                   MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
                   {
                       errorMessageImage.gameObject.SetActive(false);
                   }, 2f);//2s后关闭提示
               }
               else
               {
                   WindowManagerV2.CloseView(ViewKey.noAdsView);
               }
           });
        }
    }
}
