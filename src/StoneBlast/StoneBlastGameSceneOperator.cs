/*
 * Drives the level scene through the LoadScene singleton. BuildScene stores the build and play
 * data, clears the scene, and shows the ground, stages, coins, tank and chest in that order. It
 * then grows the tower for the game manager's current stage and passes the caller's completion
 * along. The other methods forward single actions such as firing, moving the tank, lowering
 * obstacles and opening the chest. GrowTower reuses the stored build data, so BuildScene has to
 * run first.
 */
namespace StoneBlast
{
    using System;

    public class StoneBlastGameSceneOperator
    {
        /// <summary>
        /// Set by BuildScene and read by GrowTower; null until BuildScene has run.
        /// </summary>
        private StoneBlastLevelBuildData mBuildData;
        private StoneBlastLevelPlayData mPlayData;

        public void BuildScene(StoneBlastLevelBuildData buildData, StoneBlastLevelPlayData playData, System.Action completion)
        {
            this.mBuildData = buildData;
            this.mPlayData = playData;
            MonoSingleton<LoadScene>.Instance.Clear();
            MonoSingleton<LoadScene>.Instance.ShowGround(this.mBuildData);
            MonoSingleton<LoadScene>.Instance.ShowStages(this.mBuildData);
            MonoSingleton<LoadScene>.Instance.ShowCoins(this.mBuildData);
            MonoSingleton<LoadScene>.Instance.ShowTank(this.mPlayData);
            MonoSingleton<LoadScene>.Instance.ShowChest(this.mBuildData);
            this.GrowTower(Singleton<StoneBlastGameManager>.Instance.CurrentStage, completion);
        }

        public void FireABullet()
        {
            FireBullet.FireABullet();
        }

        public void FireThunder()
        {
            MonoSingleton<LoadScene>.Instance.FireThunder();
        }

        public void GrowTower(int stage, System.Action completion = null)
        {
            // Obstacles for the stage are requested only from inside ShowStoneTower's callback.
            // The caller's completion goes on to ShowObstacles rather than being called here.
            MonoSingleton<LoadScene>.Instance.ShowStoneTower(this.mBuildData, stage, delegate {
                MonoSingleton<LoadScene>.Instance.ShowObstacles(this.mBuildData, stage, completion);
            });
        }

        public void LowerObstacles(int platform, System.Action completion = null)
        {
            MonoSingleton<LoadScene>.Instance.LowerObstacles(completion);
        }

        public void MoveToPlatform(int platform, System.Action completion)
        {
            MonoSingleton<LoadScene>.Instance.TankMoveToNextStage(platform, completion);
        }

        public void PlayChestAnimation(System.Action completion = null)
        {
            MonoSingleton<LoadScene>.Instance.PlayOpenAnimation(completion);
        }

        public void UpdateTowerLife(int leftTowerLife)
        {
            MonoSingleton<LoadScene>.Instance.UpdateTowerLife(leftTowerLife);
        }
    }
}
