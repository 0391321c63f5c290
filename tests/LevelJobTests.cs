/*
 * Drives the main scene through whole levels with the Play and TestHost helpers, then checks the
 * built world, the labels, the saved progress and the coin, score and failure flows. Each test
 * starts from TestHost.StartMain or TestHost.Reset, so PlayerPrefs and the singletons begin fresh.
 * The one exception is the restart in the first test, which keeps the PlayerPrefs file path across
 * a Reset so that the saved level survives. Play.Run hands script lines such as fire, wait and
 * click to Host in order, and the assertions read their state from Play.Game, the LoadScene
 * singleton and the active texts.
 */
using System.Linq;
using StoneBlast;
using UnityEngine;
using Xunit;

public class LevelJobTests
{
    [Fact]
    public void StartingALevelBuildsItAndARestartResumesTheSavedLevel()
    {
        TestHost.StartMain();
        // The ground plane must use the material that the current theme names. The same prefix on
        // both sides leaves this a plain name match.
        Assert.Equal("Material/" + Play.Game.CurrentLevelBuildData.Theme.BackgroundMaterial, "Material/" + GameObject.Find("ground_plane").GetComponent<MeshRenderer>().sharedMaterial.name);
        // There is one StoneBlastStage per stone arrangement, so every stage of the level exists
        // at once and not just the current one.
        Assert.Equal(Play.Game.CurrentLevelBuildData.StoneArrangements.Count, Object.FindObjectsOfType<StoneBlastStage>().Length);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Tank"));
        Assert.NotNull(GameObject.FindGameObjectWithTag("Chest"));
        Transform tower = MonoSingleton<LoadScene>.Instance.CurrentStage.Tower;
        // Only arrangement 0 is checked, because stage 0 is the current one after StartMain.
        Assert.Equal(Play.Game.CurrentLevelBuildData.StoneArrangements[0].Stones.Count, tower.GetComponentsInChildren<CheckStoneIndex>().Length);
        // A y above 1 shows that the tower has risen during the 4 s wait in StartMain.
        Assert.True(tower.localPosition.y > 1);
        // The obstacle count comes from arrangement 0 alone, so only the current stage's obstacles
        // are expected in the scene.
        Assert.Equal(Play.Game.CurrentLevelBuildData.ObstacleArrangements[0].Obstacles.Count, Object.FindObjectsOfType<ObstacleRotate>().Length);
        Assert.Equal(StoneBlastGameState.ready, Play.Game.GameState);
        // On a fresh save, level index 0 shows as Lv 1 and the best score starts at 0.
        Assert.Equal("Lv 1", Play.Text("LevelLabel"));
        Assert.Equal("BEST 0", Play.Text("BestScoreLabel"));

        Play.PassLevel();
        Play.Run("wait 3", "click NextButton", "wait 3");
        // Reset points PlayerPrefs at a new temp file, so the old path is put back afterwards. The
        // reloaded scene then reads the save that the passed level wrote.
        string prefs = PlayerPrefs.FilePath;
        TestHost.Reset();
        PlayerPrefs.FilePath = prefs;
        Engine.LoadScene("SBMainScene");
        Host.Wait(1);
        // The saved level index 1 shows as Lv 2, and the best score kept from level 1 is no longer
        // 0.
        Assert.Equal("Lv 2", Play.Text("LevelLabel"));
        Assert.NotEqual("BEST 0", Play.Text("BestScoreLabel"));

        // A stage without obstacles reports its completion once.
        Play.Run("wait 3");
        int completions = 0;
        // Emptying the list in the shared build data makes ShowObstacles run with nothing to
        // place. The counter lets the assertion catch both a missing callback and a repeated one.
        Play.Game.CurrentLevelBuildData.ObstacleArrangements[0].Obstacles.Clear();
        MonoSingleton<LoadScene>.Instance.ShowObstacles(Play.Game.CurrentLevelBuildData, 0, () => completions++);
        Play.Run("wait 1");
        Assert.Equal(1, completions);
    }

    [Fact]
    public void StoneHitsLowerTheTowerLifeAndScoreAndAMissGivesItsShotBack()
    {
        TestHost.StartMain();
        // Life is read before firing. Each stone hit should take exactly one off it, so three hits
        // leave life - 3; for example, 10 becomes 7.
        int life = Play.Game.CurrentStageLeftLife;
        Play.Run("fire 3 Stone");
        Assert.Equal((life - 3).ToString(), Play.Text("TowerLife"));
        // Score grows linearly with hits: three times the configured per-stone score, with nothing
        // else added this early in level 1.
        Assert.Equal(3 * Play.Game.GamePlayData.scoreConfig.stoneScore, Play.Game.CurrentScore);
        Assert.True(Play.Game.CurrentEnergy > 0);
        // The best score is stored under this PlayerPrefs key. On a fresh save the first score is
        // also the best.
        Assert.Equal(Play.Game.BestScore, PlayerPrefs.GetInt("stone_blast_best_score_key"));
        Assert.Equal(Play.Game.CurrentScore, Play.Game.BestScore);

        // Every shot of the stage's life missed and was given back, so firing still goes on.
        Play.Run("fire " + life + " EmptyHitCheck");
        // The test fires a whole life's worth of misses. Firing is still allowed afterwards and
        // the life stays at life - 3, which shows that misses cost the stage nothing.
        Assert.True(Play.Game.CanFireBullet());
        Assert.Equal(life - 3, Play.Game.CurrentStageLeftLife);
    }

    [Fact]
    public void ClearingAStageMovesTheTankOnAndAdvancesTheDots()
    {
        TestHost.StartMain();
        // Coins are read before clearing, so the reward is checked as a difference and does not
        // depend on the starting balance.
        int coins = Singleton<StoneBlastCoinsDataManager>.Instance.CurrentCoins;
        Transform tank = GameObject.FindGameObjectWithTag("Tank").transform;
        Play.ClearStage();
        Assert.Equal(coins + Play.Game.GamePlayData.coinReward.coin, Singleton<StoneBlastCoinsDataManager>.Instance.CurrentCoins);
        Assert.Equal(1, Play.Game.CurrentStage);
        StoneBlastStage next = MonoSingleton<LoadScene>.Instance.CurrentStage;
        // The tank turns to line up with the next stage: its yaw must match that stage's yaw to
        // one decimal place.
        Assert.Equal(next.transform.eulerAngles.y, tank.eulerAngles.y, 1);
        Assert.Equal(Play.Game.CurrentLevelBuildData.StoneArrangements[1].Stones.Count, next.Tower.GetComponentsInChildren<CheckStoneIndex>().Length);
        // The stage's TextMesh shows the life left. It is compared after Trim, so only the number
        // counts.
        Assert.Equal(Play.Game.CurrentStageLeftLife.ToString(), next.GetComponentInChildren<TextMesh>().text.Trim());
        Transform dots = Host.FindActive("StagePoints").transform;
        // After one stage, the second dot takes the same colour as the first, and that is how the
        // advance is detected.
        Assert.Equal(dots.GetChild(0).GetComponent<UnityEngine.UI.Image>().color, dots.GetChild(1).GetComponent<UnityEngine.UI.Image>().color);
    }

    [Fact]
    public void AFullEnergyBarFiresTheLaserThatKnocksStonesOff()
    {
        TestHost.StartMain();
        // One stone hit plus 40 misses is enough to top the bar out at 1.
        Play.Run("fire 1 Stone", "fire 40 EmptyHitCheck");
        Assert.Equal(1f, Play.Game.CurrentEnergy);
        int life = Play.Game.CurrentStageLeftLife;
        int stones = MonoSingleton<LoadScene>.Instance.CurrentStage.Tower.GetComponentsInChildren<CheckStoneIndex>().Length;
        Play.Run("click EnergyButton", "hit Stone", "wait 0.5");
        // The test expects the laser to knock off at most thunder.damageToStone stones while
        // leaving at least one standing. For example, damage 5 on a 4-stone tower knocks off
        // min(5, 3) = 3.
        int knocked = Mathf.Min(Play.Game.GamePlayData.thunder.damageToStone, stones - 1);
        Assert.Equal(life - knocked, Play.Game.CurrentStageLeftLife);
        Assert.Equal(stones - knocked, MonoSingleton<LoadScene>.Instance.CurrentStage.Tower.GetComponentsInChildren<CheckStoneIndex>().Length);
        // Using the laser empties the bar completely.
        Assert.Equal(0f, Play.Game.CurrentEnergy);
    }

    [Fact]
    public void TheChestOpensThePassedViewAndNextOrHomeStartTheNextLevel()
    {
        TestHost.StartMain();
        int coins = Singleton<StoneBlastCoinsDataManager>.Instance.CurrentCoins;
        Play.PassLevel();
        // Breaking the chest spawns this clone at once, before the passed view appears.
        Assert.NotNull(GameObject.Find("Center(Clone)"));
        Play.Run("wait 3");
        // On top of the starting balance, the expected gain is two stage coin rewards plus one
        // chest reward.
        Assert.Equal(coins + 2 * Play.Game.GamePlayData.coinReward.coin + Play.Game.GamePlayData.coinReward.chest, Singleton<StoneBlastCoinsDataManager>.Instance.CurrentCoins);
        // The passed view names the level just finished, still LEVEL 1, while its score and best
        // score mirror the game manager.
        Assert.Equal("LEVEL 1", Play.Text("PassedLevelLabel"));
        Assert.Equal(Play.Game.CurrentScore.ToString(), Play.Text("PassedScoreLabel"));
        Assert.Equal("BEST " + Play.Game.BestScore, Play.Text("PassedBestScoreLabel"));
        Play.Run("click NextButton", "wait 0.5");
        // Next shows the transition view first. The view is gone again after the wait, once level
        // index 1 is running.
        Assert.NotNull(Host.FindActive("StoneBlastTransitionView(Clone)"));
        Play.Run("wait 3");
        Assert.Equal(1, Play.Game.CurrentLevel);
        Assert.Equal("Lv 2", Play.Text("LevelLabel"));
        Assert.Null(Host.FindActive("StoneBlastTransitionView(Clone)"));
        // Each event still holds exactly one handler after the level change, so starting the next
        // level does not subscribe a second time.
        Assert.Equal(1, Play.Handlers(Play.Game, "ScoreDidUpdate"));
        Assert.Equal(1, Play.Handlers(Play.Game, "StageProgressUpdate"));

        Play.PassLevel();
        // Home also starts the next level, so two passes lead to Lv 3.
        Play.Run("wait 3", "click HomeButton", "wait 3");
        Assert.Equal("Lv 3", Play.Text("LevelLabel"));
    }

    [Fact]
    public void AnObstacleHitOffersAContinueThenFailsAndReplaysTheLevel()
    {
        TestHost.StartMain();
        Play.ClearStage();
        // Stage 1 must have obstacles for the obstacle shots to hit anything; the rest of the test
        // relies on this level data.
        Assert.NotEmpty(Play.Game.CurrentLevelBuildData.ObstacleArrangements[1].Obstacles);
        Play.Run("fire 1 Stone", "fire 1 Obstacle", "wait 1");
        // The first obstacle hit offers a continue, with a countdown that starts at 5.
        Assert.Equal("5", Play.Text("CountdownLabel"));
        Play.Run("click ContinueButton", "wait 2");
        Assert.Null(Host.FindActive("ContinueButton"));
        // Continuing hides the button and puts the game back into the interactive state.
        Assert.Equal(StoneBlastGameState.playing_interactive, Play.Game.GameState);

        // The save-me count is used up, so the next hit fails at once, after the interstitial.
        Play.Run("fire 1 Obstacle", "wait 2");
        Assert.Null(Host.FindActive("ContinueButton"));
        Assert.Equal("LEVEL FAILED", Play.Text("FailedTitle"));
        Play.Run("click ReplayButton", "wait 5");
        // Replay restarts the same level from stage 0.
        Assert.Equal(0, Play.Game.CurrentStage);
        Assert.Equal("Lv 1", Play.Text("LevelLabel"));

        // A second failure within the limit shows no interstitial: the failed view comes at once.
        Play.ClearStage();
        // In this run the continue is offered again and then declined with GiveUp, which leads
        // straight to the failed view.
        Play.Run("fire 1 Obstacle", "wait 1", "click GiveUpButton", "wait 0.2");
        Assert.Equal("LEVEL FAILED", Play.Text("FailedTitle"));
        Play.Run("click HomeButton", "wait 5");
        // Home from the failed view leaves the game in the ready state, as at a fresh start.
        Assert.Equal(StoneBlastGameState.ready, Play.Game.GameState);
    }
}
