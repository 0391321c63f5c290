/*
 * Checks game rules that do not need a whole level run: when firing and the laser are allowed, how
 * the energy bar fills and drains, how obstacles follow their movement phases, and how the window
 * manager stacks and closes views on one layer. Every test starts from a reset host, and all but
 * the first wait out the opening through TestHost.StartMain.
 */
using System.Linq;
using StoneBlast;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void FiringWaitsForTheTowerAndTheLaserForAFullBar()
    {
        TestHost.Reset();
        Engine.LoadScene("SBMainScene");
        Host.Wait(0.5f);
        // Half a second after loading, the game is still preparing, and a shot at that point is
        // refused: Host.Fire reports 0.
        Assert.Equal(StoneBlastGameState.preparing, Play.Game.GameState);
        Assert.Equal(0, Host.Fire(1, "Stone"));
        Host.Wait(3.5f);
        Play.Run("fire 2 Stone");
        // The laser is refused with an empty bar, even though stones can now be fired.
        Assert.False(Play.Game.FireThunder());
        Assert.Equal(StoneBlastGameState.playing_interactive, Play.Game.GameState);
    }

    [Fact]
    public void TheEnergyBarDrainsAfterAPauseButAFullBarStaysFull()
    {
        TestHost.StartMain();
        Play.Run("fire 4 EmptyHitCheck");
        float filled = Play.Game.CurrentEnergy;
        // Each miss adds thunderIncreaseRate times fireInterval. For example, with 0.05 and 0.2,
        // four misses fill 4 × 0.05 × 0.2 = 0.04.
        Assert.Equal(4 * Play.Game.GamePlayData.thunderIncreaseRate * Play.Game.GamePlayData.fireInterval, filled, 3);
        Play.Run("wait 0.05");
        // A 0.05 s pause does not drain the bar yet, but a 1 s pause does.
        Assert.Equal(filled, Play.Game.CurrentEnergy, 3);
        Play.Run("wait 1");
        Assert.True(Play.Game.CurrentEnergy < filled);
        Play.Run("fire 40 EmptyHitCheck", "wait 5");
        // Once full, the bar stays at 1 through a 5 s pause.
        Assert.Equal(1f, Play.Game.CurrentEnergy);
    }

    [Fact]
    public void ObstaclesTurnThroughTheirPatternPhases()
    {
        TestHost.StartMain();
        Play.ClearStage();
        ObstacleRotate obstacle = Object.FindObjectsOfType<ObstacleRotate>().First();
        float start = obstacle.transform.localEulerAngles.y;
        // The distances are negated, so the obstacle is expected to turn against the sign of each
        // phase's Distance.
        float turned = -obstacle.mMovingPhases.Sum(p => p.Distance);
        Host.Wait(obstacle.mMovingPhases.Sum(p => p.Duration));
        // Both sides are normalised into [0, 360), the range Unity reports euler angles in. For
        // example, start 30 with turned -90 gives ((-60 % 360) + 360) % 360 = 300.
        Assert.Equal(((start + turned) % 360 + 360) % 360, obstacle.transform.localEulerAngles.y, 0);
    }

    [Fact]
    public void ViewsStackOnTheirLayerAndCloseLastFirst()
    {
        TestHost.StartMain();
        GameObject failed = WindowManagerV2.ShowView("StoneBlastLevelFailedView", Layer.STONE_BLAST_WIN);
        GameObject shop = WindowManagerV2.ShowView("StoneBlastBulletStoreView", Layer.STONE_BLAST_WIN);
        // The shop is destroyed directly rather than through CloseView. Closing the layer
        // afterwards must skip that dead entry and close the failed view beneath it.
        Object.Destroy(shop);
        Host.Wait(0.1f);
        WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);
        Host.Wait(0.1f);
        Assert.True(failed == null);
        Assert.NotNull(Host.FindActive("StoneBlastStartView(Clone)"));
        // An unknown view name returns null instead of throwing.
        Assert.Null(WindowManagerV2.ShowView("NoSuchView", Layer.STONE_BLAST_WIN));
    }
}
