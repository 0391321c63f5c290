/*
 * Holds the tuning for one level: firing rate, thunder meter rates, damage per weapon against
 * stones, coins and chests, scores, lives and coin rewards. StoneBlastLevelPlayDataBuilder fills
 * every field. The initializers on some fields give defaults for objects created elsewhere.
 */
namespace StoneBlast
{  
    public class StoneBlastLevelPlayData
    {
        public string TankID; 
        public string BulletID;
        public float fireInterval; 
        public float bulletSpeed;
        public float thunderIncreaseRate;
        public float thunderHoldingTime;
        public float thunderDecreaseRate;

        public WeaponPower thunder;
        public WeaponPower bullet;
        public ScoreConfig scoreConfig;
        public LifeConfig lifeConfig;
        public CoinReward coinReward;
    }

    public class CoinReward
    {
        public int stone;
        public int coin = 10;
        public int chest;
    }

    public class LifeConfig
    {
        public int stone = 1;
        public int coin = 1;
        public int chest = 20;
    }

    public class WeaponPower
    {
        public int damageToStone;
        public int damageToCoins;
        public int damageToChest = 1;
    }

    public class ScoreConfig
    {
        public int stoneScore;
        public int coinScore;
        public int chestScore;
    }
}
