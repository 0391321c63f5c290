/*
 * Shape of the bullet store JSON that LitJson maps into objects: a Bullets list with one entry per
 * store bullet.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoneBlastBulletsConfig
{
  public List<StoneBlastBulletsDataModel> Bullets;
}

public class StoneBlastBulletsDataModel
{
  public string bulletRenderTextureId;
  public string bulletModelId;
  public string bulletIdInGame;
  public string tankId;
  public int price;
  public int damage;
  public int index;//商店子弹标签的index
 
  public BuyBtnState state;
}
