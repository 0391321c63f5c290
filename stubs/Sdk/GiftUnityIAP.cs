// Stands in for the GiftUnityIAP billing SDK: initialises at once; every purchase answers not paid unless a test queued a paid answer.
using System;
using UnityEngine;

namespace GiftUnityIAP
{
    public enum GiftUnityIAPServerRole
    {
        None
    }

    public class GiftIAPHelper : Singleton<GiftIAPHelper>
    {
        // How a server verifies purchases; None: no server check.
        public GiftUnityIAPServerRole ServerRole = GiftUnityIAPServerRole.None;
        public bool IsReadyForPurchase = false;
        // Paid answers queued by tests through QueuePaidAnswer; each purchase uses up one.
        private int mQueuedPaidAnswers = 0;

        public void ConfigServerRole(GiftUnityIAPServerRole role)
        {
            ServerRole = role;
        }

        /// <summary>
        /// There is no store to reach here, so the store is ready at once; the callback (may be
        /// null) hears of it on a later frame.
        /// </summary>
        public void StartInitialization(Action<bool> callback)
        {
            IsReadyForPurchase = true;
            Debug.Log("GiftIAPHelper initialised, server role " + ServerRole);
            if (callback != null)
            {
                MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() => callback(true), 0.5f);
            }
        }

        /// <summary>
        /// For tests only: the next purchase answers paid. Nothing in the game or the example calls this.
        /// </summary>
        public void QueuePaidAnswer()
        {
            mQueuedPaidAnswers++;
        }

        // Answers (paid, message) on a later frame.
        public void Purchase(string productId, Action<bool, string> result)
        {
            bool paid = IsReadyForPurchase && mQueuedPaidAnswers > 0;
            if (paid)
            {
                mQueuedPaidAnswers--;
            }
            string msg = paid ? "purchased " + productId : IsReadyForPurchase ? "payment for " + productId + " is not available in this build" : "store is not initialised";
            Debug.Log("GiftIAPHelper purchase " + productId + ": " + msg);
            MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
            {
                if (result != null)
                {
                    result(paid, msg);
                }
            }, 0.5f);
        }
    }
}
