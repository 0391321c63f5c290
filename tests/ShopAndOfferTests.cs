/*
 * Checks the bullet shop, the no-ads purchase offer and the settings switch through clicks on the
 * running scene. The shop test follows one purchase through the coins, the selection and
 * bought-key lists saved in PlayerPrefs, the item sprites, and finally the tank and projectile
 * used in play. The offer test drives an unpaid purchase, then the forced showing of the offer
 * after passed levels, then a paid purchase. mSprite reads the sprite name of the k-th active
 * object with a given name, and that is how item and button states are checked.
 */
using System.Linq;
using System.Reflection;
using GiftUnityIAP;
using StoneBlast;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopAndOfferTests
{
    static string mSprite(string item, int k) { return Host.FindActive(item, k).GetComponent<Image>().sprite.name; }

    [Fact]
    public void TheShopSellsSelectsAndSwapsTheTank()
    {
        TestHost.StartMain();
        // The handler count is taken before the store opens, so that closing it can be checked to
        // remove every subscription it added.
        int coinHandlers = Play.Handlers(Singleton<StoneBlastCoinsDataManager>.Instance, "CoinsDidUpdate");
        Play.Run("click ShopButton", "wait 0.5");
        Assert.Equal("100000", Play.Text("StoreCoinsLabel"));
        Assert.Equal(2, Object.FindObjectsOfType<BulletItemView>().Length);
        // Item 1 starts selected and item 2 unlocked. The buy button shows as purchasable because
        // 100000 covers its price.
        Assert.Equal("bulletBjSelect", mSprite("BulletItem1(Clone)", 1));
        Assert.Equal("bulletBjUnlocked", mSprite("BulletItem1(Clone)", 2));
        Assert.Equal("CanBuyBtn", mSprite("BulletBuyButton", 1));

        Play.Run("click BulletBuyButton", "wait 0.5");
        // The purchase costs 100000 - 99500 = 500 coins, and the store label follows the manager's
        // balance.
        Assert.Equal(99500, Singleton<StoneBlastCoinsDataManager>.Instance.CurrentCoins);
        Assert.Equal("99500", Play.Text("StoreCoinsLabel"));
        // Buying also selects the bought item and switches the tank. The bought-keys entry is a
        // comma-joined list that holds both keys.
        Assert.Equal("StoreBullet2", PlayerPrefs.GetString("sb_Currrent_select_bulletId"));
        Assert.Equal("Tank2", Play.Game.GamePlayData.TankID);
        Assert.Equal("BulletRT1,BulletRT2", PlayerPrefs.GetString("sb_Currrent_buy_bulletKey"));
        Assert.Equal("bulletBjLocked", mSprite("BulletItem1(Clone)", 1));
        Assert.Equal("bulletBjSelect", mSprite("BulletItem1(Clone)", 2));

        // Clicking an item only changes the selection. Selecting item 2 again sets the bullet
        // model that is used in play.
        Play.Run("click BulletItem1(Clone) 1", "wait 0.2");
        Assert.Equal("StoreBullet1", PlayerPrefs.GetString("sb_Currrent_select_bulletId"));
        Play.Run("click BulletItem1(Clone) 2", "wait 0.2");
        Assert.Equal("Bullet2", Play.Game.GamePlayData.BulletID);

        Play.Run("click BackButton", "wait 0.5");
        Assert.Null(Host.FindActive("StoreCoinsLabel"));
        Assert.Equal(coinHandlers, Play.Handlers(Singleton<StoneBlastCoinsDataManager>.Instance, "CoinsDidUpdate"));
        // The swapped tank is in the scene under its id, and shots now spawn the matching bullet
        // prefab.
        Assert.Equal("Tank2", GameObject.FindGameObjectWithTag("Tank").name);
        Play.Run("fire 1 Stone");
        Assert.Equal("Bullet2(Clone)", Host.LastProjectile.name);
    }

    [Fact]
    public void TooFewCoinsLeaveTheBuyButtonDisabled()
    {
        TestHost.Reset();
        // The balance is written into PlayerPrefs before the scene loads, so the coin manager
        // starts with 100.
        PlayerPrefs.SetInt("stone_blast_coins_key", 100);
        Engine.LoadScene("SBMainScene");
        Play.Run("wait 4", "click ShopButton", "wait 0.5");
        Assert.Equal("NotBuyBtn", mSprite("BulletBuyButton", 1));
        Assert.False(Host.FindActive("BulletBuyButton").GetComponent<Button>().interactable);
        // A click on the disabled button changes neither the coins nor the selection.
        Play.Run("click BulletBuyButton", "wait 0.5");
        Assert.Equal(100, Singleton<StoneBlastCoinsDataManager>.Instance.CurrentCoins);
        Assert.Equal("StoreBullet1", Singleton<StoneBlastBulletStoreItemController>.Instance.CurrentSelectedBullet.bulletModelId);

        // Once the coins suffice, the next update enables the buy button.
        Singleton<StoneBlastCoinsDataManager>.Instance.AddCoins(1000);
        // Clicking an item is what refreshes the button state after the coins were added.
        Play.Run("click BulletItem1(Clone) 1", "wait 0.2");
        Assert.Equal("CanBuyBtn", mSprite("BulletBuyButton", 1));
        Assert.True(Host.FindActive("BulletBuyButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void TheNoAdsOfferFailsUnpaidAndIsForcedAfterEnoughPassedLevels()
    {
        TestHost.Reset();
        // Host.Launch takes the launch path rather than loading the main scene directly, and it
        // must report success.
        Assert.True(Host.Launch());
        Play.Run("wait 4", "click NoAdsButton", "wait 0.2", "click NoAdsBuyButton", "wait 0.2");
        // Without a queued paid answer the purchase fails: the spinner shows briefly, then the
        // error text appears and clears after 2 s, and the ad flag stays off.
        Assert.NotNull(Host.FindActive("LoadingSpinner"));
        Play.Run("wait 0.5");
        Assert.Null(Host.FindActive("LoadingSpinner"));
        Assert.Equal("unknown", Play.Text("ErrorMessageLabel"));
        Play.Run("wait 2");
        Assert.Null(Play.Text("ErrorMessageLabel"));
        Assert.False(Singleton<StoneBlastIAPManager>.Instance.AdRemoved);
        Play.Run("click NoAdsCloseButton", "wait 0.1");
        Assert.Null(Host.FindActive("NoAdsBuyButton"));

        // The counter is static and is not a Singleton, so TestHost.Reset leaves it alone. It is
        // zeroed through reflection so that the offer is forced after exactly no_ads_frequence
        // passes.
        typeof(StoneBlastLevelPassedView).GetField("passLevelTimesSinceLastNoAdsViewShown", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        for (int i = 0; i < Singleton<GiftClient.GiftConfigCache>.Instance.RemoteConfig.misc_config.no_ads_frequence; i++)
        {
            Assert.Null(Host.FindActive("NoAdsBuyButton"));
            Play.PassLevel();
            Play.Run("wait 3", "click NextButton", "wait 3");
        }
        Assert.NotNull(Host.FindActive("NoAdsBuyButton"));

        // Only a test's own call makes billing answer paid.
        Singleton<GiftIAPHelper>.Instance.QueuePaidAnswer();
        Play.Run("click NoAdsBuyButton", "wait 1");
        Assert.True(Singleton<StoneBlastIAPManager>.Instance.AdRemoved);
        // The paid state is stored as 1 under this key, and the offer view closes.
        Assert.Equal(1, PlayerPrefs.GetInt("stone_blast_iap_ad"));
        Assert.Null(Host.FindActive("NoAdsBuyButton"));
    }

    [Fact]
    public void TheSettingsSwitchTogglesAndTellsItsListeners()
    {
        TestHost.StartMain();
        Play.Run("click SettingButton", "wait 0.5");
        StoneBlastSwitchButton button = Host.FindActive("SettingSwitch").GetComponent<StoneBlastSwitchButton>();
        // The handler keeps the last status it received, so each assertion checks the value from
        // the latest toggle.
        bool told = false;
        button.StatusUpdateEvent += isOn => told = isOn;
        Transform knob = Host.FindActive("_ToggleImage").transform;
        float off = knob.localPosition.x;
        Play.Run("click SettingSwitch", "wait 0.5");
        Assert.True(told);
        // Switching on moves the knob to the mirrored x position and fills the on-background; a
        // second click moves the knob back.
        Assert.Equal(-off, knob.localPosition.x, 2);
        Assert.Equal(1f, Host.FindActive("_BackgroundImageOn").GetComponent<Image>().fillAmount);
        Play.Run("click SettingSwitch", "wait 0.5");
        Assert.False(told);
        Assert.Equal(off, knob.localPosition.x, 2);
    }
}
