/*
 * Holds the player's coin balance, loaded from PlayerPrefs when the singleton is built. AddCoins
 * and mDeleteCoins change it, raise CoinsDidUpdate with the new total and then store it under the
 * same key.
 */
using System;
using UnityEngine;

namespace StoneBlast
{
  public class StoneBlastCoinsDataManager : Singleton<StoneBlastCoinsDataManager>
  {
    public int CurrentCoins = 0; // 初始化当前的金币数

    public event Action<int> CoinsDidUpdate;

    public StoneBlastCoinsDataManager()
    {
      mLoadLocalData();
    }
    //每次进入游戏需要加载上次玩家的金币数
    private void mLoadLocalData()
    {
      // With nothing saved, debug builds start at 100000 coins and release builds at 0.
      CurrentCoins = PlayerPrefs.GetInt("stone_blast_coins_key", Debug.isDebugBuild ? 100000 : 0);
    }

    public void AddCoins(int coins)
    {
      // Zero or negative amounts are ignored, and no event fires for them.
      if (coins > 0)
      {
        CurrentCoins += coins;

        if (CoinsDidUpdate != null)
          CoinsDidUpdate(CurrentCoins);
        PlayerPrefs.SetInt("stone_blast_coins_key", CurrentCoins);
      }
    }
    public void mDeleteCoins(int coins)
    {
      if (coins > 0)
      {
        CurrentCoins -= coins;
        if (CoinsDidUpdate != null)
          CoinsDidUpdate(CurrentCoins);
        PlayerPrefs.SetInt("stone_blast_coins_key", CurrentCoins);
      }
    }
  }
}
