/*
 * Loads the bullet store catalogue from a JSON resource when the singleton is built, and derives
 * each bullet's purchase state from saved PlayerPrefs and the coin balance. Buy and select clicks
 * save the new selection (a buy also takes the coins and extends the owned list), recompute all
 * states and raise BulletModelsDidUpdate for the views. They then copy the selected bullet's
 * in-game bullet and tank ids into the game manager's play data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace StoneBlast
{
  public class StoneBlastBulletStoreItemController : Singleton<StoneBlastBulletStoreItemController>
  {
    public List<StoneBlastBulletsDataModel> bulletsDataList = new List<StoneBlastBulletsDataModel>();
    public StoneBlastBulletsDataModel CurrentSelectedBullet;
    List<string> boughtBullet = new List<string>();
    List<StoneBlastBulletsDataModel> bullets = new List<StoneBlastBulletsDataModel>();

    public event Action BulletModelsDidUpdate;
    public StoneBlastBulletStoreItemController()
    {
      //执行Json解析
      buildBulletModels();
    }
    private void buildBulletModels()
    {
      TextAsset fieldsText = Resources.Load("DataGeneration/stone_blast_bulletStore_generation_config") as TextAsset;
      StoneBlastBulletsConfig bulletsConfigJson = JsonMapper.ToObject<StoneBlastBulletsConfig>(fieldsText.text);
      // The parsed list replaces the field outright, so its order follows the JSON file. The store
      // view relies on this order when it pairs entries with UI by index.
      bulletsDataList = bulletsConfigJson.Bullets;
      //解析完数据后,更新所有子弹model状态
      UpdateBulletState();
    }


    //更新子弹状态
    public void UpdateBulletState()
    {
      // With nothing saved, the first bullet counts as both selected and owned. Selection is
      // matched on bulletModelId, while ownership is matched on bulletRenderTextureId.
      string bulletId = PlayerPrefs.GetString("sb_Currrent_select_bulletId", bulletsDataList[0].bulletModelId);
      string boughtBulletStr = PlayerPrefs.GetString("sb_Currrent_buy_bulletKey", bulletsDataList[0].bulletRenderTextureId);
      boughtBullet = new List<string>(boughtBulletStr.Split((',')));
      foreach (var item in bulletsDataList)
      {
        if (item.bulletModelId == bulletId)
          CurrentSelectedBullet = item;
        if (boughtBullet.Contains(item.bulletRenderTextureId))
        {
          item.state = BuyBtnState.haveBuy;
          if (item.bulletModelId == bulletId)
            item.state = BuyBtnState.select;
        }
        else
        {
          // Affordability uses the balance at the moment of this call, so these states only follow
          // coin changes when this method runs again.
          if (item.price <= StoneBlastCoinsDataManager.Instance.CurrentCoins)
            item.state = BuyBtnState.enoughMoneyToBuy;
          else
            item.state = BuyBtnState.notEnoughMoneyBuy;
        }

      }
    }

    public void DidClickBuyBtn(StoneBlastBulletsDataModel model)
    {
      CurrentSelectedBullet = model;
      Debug.Log(model.bulletRenderTextureId);
      StoneBlastCoinsDataManager.Instance.mDeleteCoins(model.price);
      PlayerPrefs.SetString("sb_Currrent_select_bulletId", model.bulletModelId);
      // bought bullets
      boughtBullet.Add(model.bulletRenderTextureId);
      // The owned list, including the new id, is saved as one comma-joined string before the
      // states are recomputed, so the bought bullet comes out as select.
      string boughtStr = string.Join(",", boughtBullet.ToArray());
      PlayerPrefs.SetString("sb_Currrent_buy_bulletKey", boughtStr);
      PlayerPrefs.Save();
      //更新数据
      UpdateBulletState();
      //更新界面
      if (BulletModelsDidUpdate != null)
        BulletModelsDidUpdate();
      StoneBlastGameManager.Instance.GamePlayData.BulletID = CurrentSelectedBullet.bulletIdInGame;
      StoneBlastGameManager.Instance.GamePlayData.TankID = CurrentSelectedBullet.tankId;
    }

    public void DidClickSelectBtn(StoneBlastBulletsDataModel model)
    {
      CurrentSelectedBullet = model;
      PlayerPrefs.SetString("sb_Currrent_select_bulletId", model.bulletModelId);

      //更新数据
      UpdateBulletState();
      //更新界面
      if (BulletModelsDidUpdate != null)
        BulletModelsDidUpdate();
      StoneBlastGameManager.Instance.GamePlayData.BulletID = CurrentSelectedBullet.bulletIdInGame;
      StoneBlastGameManager.Instance.GamePlayData.TankID = CurrentSelectedBullet.tankId;
    }
  }
}
