/*
 * Integration tests for launch and the networked client. A separate rewards server process runs on
 * a fixed local port, and each client call is driven to completion by stepping the engine until
 * its callback fires. RewardsServerProcess keeps the one running process in static state: tests
 * that need a server call Start before mLogin or Host.Launch, and Dispose stops it after every
 * test. The launch tests compare config supplied by the server with the defaults used when no
 * server answers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GiftClient;
using GiftUnityApp;
using GiftUnityNetwork;
using UnityEngine;
using Xunit;

/// <summary>Runs the rewards server stand-in on a port of this machine; the client reaches it through HTTP_PROXY (TestHost).</summary>
public static class RewardsServerProcess
{
    public const int Port = 18010;
    static Process mProcess;

    public static void Start()
    {
        // Stopping first kills any server left by an earlier Start before a new one takes the same
        // port.
        Stop();
        mProcess = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "RewardsServer.dll") + " --port " + Port) { RedirectStandardOutput = true });
        // Blocks until the server prints a line containing listening. If the process ends first,
        // ReadLine gives null, Contains throws and the test fails.
        while (!mProcess.StandardOutput.ReadLine().Contains("listening")) { }
    }

    public static void Stop()
    {
        // Returns at once when no server was started, so Dispose can call it after every test.
        if (mProcess == null) return;
        mProcess.Kill();
        mProcess.WaitForExit();
        mProcess = null;
    }
}

public class LaunchAndClientTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so each test's server
    /// is gone before the next test starts.
    /// </summary>
    public void Dispose() { RewardsServerProcess.Stop(); }

    /// <summary>Starts a call and runs frames until it calls back; returns the output or the NetworkError.</summary>
    static object mAwait(Action<Action<object>> call)
    {
        object result = null;
        bool done = false;
        // Callers pass this one callback as both the success and the error handler, so the result
        // is either the output or a NetworkError, and its type shows which arrived.
        call(r => { result = r; done = true; });
        DateTime end = DateTime.Now.AddSeconds(15);
        // Frames are stepped with a 1 ms sleep between them. The 15-second deadline ends the wait,
        // and the assert then fails the test rather than returning null.
        while (!done && DateTime.Now < end) { Engine.Step(); Thread.Sleep(1); }
        Assert.True(done);
        return result;
    }

    static void mLogin()
    {
        TestHost.Reset();
        Client.SetClientName("stone_blast_test");
        // Asserting the output type makes a failed login show up as a type mismatch on
        // NetworkError.
        Assert.IsType<LoginAPOutput>(mAwait(back => Client.Login(o => back(o), e => back(e))));
    }

    [Fact]
    public void TheLaunchLogsInAndTheGameReadsTheServersConfig()
    {
        RewardsServerProcess.Start();
        TestHost.Reset();
        Assert.True(Host.Launch());
        // These values come from the server; the next test shows level_save_me_times is 1 when no
        // server answers.
        GiftMiscConfig misc = Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config;
        Assert.Equal(2, misc.level_save_me_times);
        Assert.Equal(45, misc.level_fail_show_ads_limit_time);
        Assert.Equal(5, misc.no_ads_frequence);
        Assert.StartsWith("user-", Singleton<GiftUserInfoCache>.Instance.User.user_id);
        Host.Wait(1);
        Assert.Equal("Lv 1", Play.Text("LevelLabel"));
    }

    [Fact]
    public void WithoutAServerTheLaunchStillLoadsTheMainSceneOnDefaults()
    {
        // No server is started here and Dispose stopped earlier ones, so the launch falls back to
        // defaults and the user stays null.
        TestHost.Reset();
        Assert.True(Host.Launch());
        Assert.Null(Singleton<GiftUserInfoCache>.Instance.User);
        Assert.Equal(1, Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config.level_save_me_times);
        NetworkError error = (NetworkError)mAwait(back => Client.SyncTime(o => back(o), e => back(e)));
        // With nothing listening the error has code 0, while replies from the server carry codes
        // such as 400 or 404.
        Assert.Equal(0, error.code);
    }

    [Fact]
    public void AccountCalls()
    {
        RewardsServerProcess.Start();
        mLogin();
        // A newly logged-in user holds 500 coins, the base for the coin arithmetic in the tests
        // below.
        Assert.Equal(500, Singleton<GiftUserInfoCache>.Instance.User.coins);
        LoginAPOutput changed = (LoginAPOutput)mAwait(back => Client.ChangeUT("paid", o => back(o), e => back(e)));
        Assert.Equal("paid", changed.user.ut);
        Assert.Equal("paid", Singleton<GiftUserInfoCache>.Instance.User.ut);
        UpdateCurrentUserAPIOutput updated = (UpdateCurrentUserAPIOutput)mAwait(back => Client.UpdateCurrentUserInfo("Ann", "ann@example.org", o => back(o), e => back(e)));
        Assert.Equal("Ann", updated.user.user_name);
        updated = (UpdateCurrentUserAPIOutput)mAwait(back => Client.UpdateCurrentUserCustomGroup("groupB", o => back(o), e => back(e)));
        // The name set earlier survives the custom-group update, so each update changes only the
        // fields it is given.
        Assert.Equal("groupB", updated.user.custom_group);
        Assert.Equal("Ann", updated.user.user_name);
        Assert.Equal(400, ((NetworkError)mAwait(back => Client.UpdateCurrentUserInfo(null, null, o => back(o), e => back(e)))).code);
    }

    [Fact]
    public void CoinCalls()
    {
        RewardsServerProcess.Start();
        mLogin();
        mAwait(back => Client.DeductCoins(100, "test", o => back(o), e => back(e)));
        Assert.Equal(400, Singleton<GiftUserInfoCache>.Instance.User.coins);
        // A deduction larger than the 400 coins held is refused with 402.
        Assert.Equal(402, ((NetworkError)mAwait(back => Client.DeductCoins(100000, "test", o => back(o), e => back(e)))).code);
        mAwait(back => Client.WatchVideoForBonus(50, o => back(o), e => back(e)));
        Assert.Equal(450, Singleton<GiftUserInfoCache>.Instance.User.coins);
        GiftIAPProductInfo product = new GiftIAPProductInfo { sku = "no_ads", productId = "stone_blast_no_ads", transactionId = "t-1", price = 1.99, base64Receipt = "cmVjZWlwdA==" };
        Assert.IsType<GiftShopPurchaseAPIOutput>(mAwait(back => Client.CommitIAPPurchase(product, o => back(o), e => back(e))));
        // The same transaction is committed three times; only the third, the second call passing
        // false, is refused with 409.
        Assert.IsType<GiftShopPurchaseAPIOutput>(mAwait(back => Client.CommitIAPPurchase(product, o => back(o), e => back(e), false)));
        Assert.Equal(409, ((NetworkError)mAwait(back => Client.CommitIAPPurchase(product, o => back(o), e => back(e), false))).code);
    }

    [Fact]
    public void EventAndLeaderboardCalls()
    {
        RewardsServerProcess.Start();
        mLogin();
        Assert.Equal(404, ((NetworkError)mAwait(back => Client.FetchLeaderBoardInfo("spring", o => back(o), e => back(e)))).code);
        // Score "12" with unit "K" is stored as 12000, and the first user to score ranks 1.
        EventUpdateScoreAPIOutput scored = (EventUpdateScoreAPIOutput)mAwait(back => Client.UpdateUserScoreInGameEvent("spring", "12", "K", o => back(o), e => back(e)));
        Assert.Equal(12000, scored.score);
        Assert.Equal(1, scored.rank);
        // Score 3 goes to sub-event "day 1" with no unit; the event's own my_score stays 12000
        // below.
        mAwait(back => Client.UpdateUserScoreInGameEvent("spring", "3", "", o => back(o), e => back(e), "day 1"));
        GiftGameEventItem spring = Assert.Single(((EventFeedsAPIOutput)mAwait(back => Client.FetchGameEventInfo(o => back(o), e => back(e)))).events);
        Assert.Equal("spring", spring.event_id);
        Assert.Equal("day 1", Assert.Single(spring.sub_event_ids));
        Assert.Equal(12000, spring.my_score);
        // A second client name logs in as a separate user, named Bob, whose score of 9K ranks
        // second.
        Client.SetClientName("stone_blast_test_2");
        mAwait(back => Client.Login(o => back(o), e => back(e)));
        mAwait(back => Client.UpdateCurrentUserInfo("Bob", null, o => back(o), e => back(e)));
        Assert.Equal(2, ((EventUpdateScoreAPIOutput)mAwait(back => Client.UpdateUserScoreInGameEvent("spring", "9", "K", o => back(o), e => back(e)))).rank);
        LeaderBoardAPIOutput board = (LeaderBoardAPIOutput)mAwait(back => Client.FetchLeaderBoardInfo("spring", o => back(o), e => back(e)));
        // Each row joins rank, number part, unit and name. The first user has no name, so Trim
        // drops the trailing space and gives "1 12 K".
        Assert.Equal(new[] { "1 12 K", "2 9 K Bob" }, board.leader_board.ConvertAll(item => (item.rank + " " + item.score_number_part + " " + item.score_unit_part + " " + item.user_name).Trim()));
        Assert.Equal(2, board.my_rank);
        board = (LeaderBoardAPIOutput)mAwait(back => Client.FetchLeaderBoardInfo("spring", o => back(o), e => back(e), "day 1"));
        Assert.Equal("3", Assert.Single(board.leader_board).score_number_part);
        // my_rank is 0 because the current user, Bob, has no score in "day 1".
        Assert.Equal(0, board.my_rank);
        Assert.Equal(404, ((NetworkError)mAwait(back => Client.FetchLeaderBoardInfo("spring", o => back(o), e => back(e), "day 2"))).code);
        Assert.Equal(400, ((NetworkError)mAwait(back => Client.UpdateUserScoreInGameEvent("spring", "x", "K", o => back(o), e => back(e)))).code);
    }

    [Fact]
    public void CardAndWalletCalls()
    {
        RewardsServerProcess.Start();
        mLogin();
        // The bonus raises the balance from 500 to 20500 before a card is redeemed.
        mAwait(back => Client.WatchVideoForBonus(20000, o => back(o), e => back(e)));
        mAwait(back => Client.RefreshRedeemAndWalletCard(o => back(o), e => back(e)));
        GiftCardsDataCache cache = Singleton<GiftCardsDataCache>.Instance;
        Assert.NotEmpty(cache.Currencies);
        Assert.NotEmpty(cache.CardTypes);
        GiftCardItem card = cache.Cards[0];
        mAwait(back => Client.RedeemCard(card.card_type, card.worth, card.currency, o => back(o), e => back(e)));
        Assert.True(Singleton<GiftUserInfoCache>.Instance.User.coins < 20500);
        GiftWalletCardItem redeemed = Assert.Single(cache.Wallet);
        Assert.Equal(card.card_type, redeemed.card_type);
        // Fetching the code by the card's timestamp marks the wallet entry claimed and fills
        // claim_code.
        mAwait(back => Client.FetchWalletCardCode(redeemed.card_timestamp, o => back(o), e => back(e)));
        Assert.Equal("claimed", Assert.Single(cache.Wallet).status);
        Assert.False(string.IsNullOrEmpty(cache.Wallet[0].claim_code));
        // A timestamp one past the redeemed card's matches no wallet entry, so the call gives 404.
        Assert.Equal(404, ((NetworkError)mAwait(back => Client.FetchWalletCardCode(redeemed.card_timestamp + 1, o => back(o), e => back(e)))).code);
        Assert.Equal(404, ((NetworkError)mAwait(back => Client.RedeemCard("No Such Card", "1", "USD", o => back(o), e => back(e)))).code);
    }

    [Fact]
    public void TimeAndUserDataCalls()
    {
        RewardsServerProcess.Start();
        mLogin();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Server time may differ from the local clock by up to 60 seconds either way.
        Assert.InRange(((SyncTimeAPIOutput)mAwait(back => Client.SyncTime(o => back(o), e => back(e)))).server_time, now - 60, now + 60);
        Dictionary<string, int> saved = new Dictionary<string, int> { { "level", 7 }, { "best", 1234 } };
        LoadUserDataAPIOutput uploaded = (LoadUserDataAPIOutput)mAwait(back => Client.UploadUserData(saved, o => back(o), e => back(e)));
        GetUserDataAPIOutput loaded = (GetUserDataAPIOutput)mAwait(back => Client.GetUserData(o => back(o), e => back(e)));
        Assert.Equal(7, (int)loaded.data["level"]);
        Assert.Equal(1234, (int)loaded.data["best"]);
        Assert.Equal(uploaded.saved_at, loaded.saved_at);
    }
}
