/*
 * Builds a fresh play config on each call from fixed constants, the store's current bullet
 * selection and the level index, with a random chest reward.
 */
using UnityEngine;

namespace StoneBlast
{
    public class StoneBlastLevelPlayDataBuilder
    {
        public StoneBlastLevelPlayData BuildLevelPlayData(int level)
        {
            var data = new StoneBlastLevelPlayData();
            // Tank and bullet follow whatever is selected in the store when the level is built.
            data.TankID = Singleton<StoneBlastBulletStoreItemController>.Instance.CurrentSelectedBullet.tankId;
            data.BulletID = Singleton<StoneBlastBulletStoreItemController>.Instance.CurrentSelectedBullet.bulletIdInGame;
            data.fireInterval = 2.0f / 30.0f;
            data.bulletSpeed = 30;
            // With fireInterval at 2/30 the product is 2, so the rate is 0.5.
            data.thunderIncreaseRate = 1.0f / (data.fireInterval * 30);
            data.thunderHoldingTime = 0.07f;
            data.thunderDecreaseRate = 0.05f;
            WeaponPower thunder = new WeaponPower();
            thunder.damageToStone = 6;
            thunder.damageToChest = 1;
            thunder.damageToCoins = 1;
            data.thunder = thunder;

            WeaponPower bullet = new WeaponPower();
            bullet.damageToStone = 1;
            bullet.damageToChest = 1;
            bullet.damageToCoins = 1;
            data.bullet = bullet;

            ScoreConfig sc = new ScoreConfig();
            // Scores grow with the level: level 4 awards 5 per stone or coin, and chests score
            // nothing.
            sc.stoneScore = level + 1;
            sc.coinScore = level + 1;
            sc.chestScore = 0;
            data.scoreConfig = sc;

            LifeConfig lifeConfig = new LifeConfig();
            lifeConfig.stone = 1;
            lifeConfig.coin = 1;
            lifeConfig.chest = 20;
            data.lifeConfig = lifeConfig;

            CoinReward reward = new CoinReward();
            reward.stone = 0;
            reward.coin = 10;
            // The integer Random.Range excludes its upper bound, so the chest pays 60 to 90 coins
            // inclusive.
            reward.chest = Random.Range(60, 91);
            data.coinReward = reward;

            return data;

        }
    }
}
