/*
 * Tracks whether remove-ads was bought, using a saved PlayerPrefs flag. RemoveAd starts the store
 * purchase and, on success, sets and saves the flag and raises DidRemoveAds before the caller's
 * handler gets the result.
 */
using System;
using GiftUnityIAP;
using MTDev;
using UnityEngine;

namespace StoneBlast
{
  public class StoneBlastIAPManager : Singleton<StoneBlastIAPManager>
  {

    public bool AdRemoved = false;
    public Action DidRemoveAds;

    public StoneBlastIAPManager()
    {
      AdRemoved = PlayerPrefs.GetInt("stone_blast_iap_ad", 0) > 0;
    }

    public void RemoveAd(PurchaseResultHandler result)
    {
      GiftIAPHelper.Instance.Purchase("com.stoneblast.noads", (bool success, string msg) =>
      {
        if (success)
        {
          AdRemoved = true;
          PlayerPrefs.SetInt("stone_blast_iap_ad", 1);
          if (DidRemoveAds != null)
          {
            DidRemoveAds();
          }
        }
        if (result != null)
          result(success, msg);
      });
    }

  }

}
