/*
 * Runs one level of the stone-shooting game: it holds score, stage life, the fired-bullet count
 * and the game state, and it reacts to hit callbacks raised by the scene. The constructor restores
 * the best score and level from PlayerPrefs. LoadGameData must run before PrepareGame, because it
 * creates the energy state that PrepareGame and the firing methods use. PrepareGame builds the
 * scene and sets the state to ready. Each hit subtracts life, and clearing a stage's life either
 * moves to the next platform or, on the last (boss) stage, passes the level. Hitting an obstacle
 * leads to a continue offer or to DidFailGame, both of which show ads and result views.
 */
using System;
using GiftAdsShow;
using UnityEngine;

namespace StoneBlast
{
    public class StoneBlastGameManager : Singleton<StoneBlastGameManager>
    {
        public int BestScore;
        public int CurrentScore;
        public int CurrentLevel;
        public int CurrentStage;
        public float CurrentProgressValue;

        public StoneBlastLevelPlayData GamePlayData;
        public StoneBlastLevelBuildData CurrentLevelBuildData;

        private StoneBlastStartView mStartView;
        private StoneBlastEnergyState mEnergyState;

        public StoneBlastGameSceneOperator mSceneOperator = new StoneBlastGameSceneOperator();

        /// <summary>
        /// Moves through preparing, ready, playing_interactive and playing_non_interactive (during
        /// animations and thunder), then game_end; most hit handlers return early in game_end.
        /// </summary>
        public StoneBlastGameState GameState;
        /// <summary>
        /// Life points left on the current stage; hits subtract from it without a lower bound in
        /// some paths, so it can drop below zero, and only the displayed value is clamped.
        /// </summary>
        public int CurrentStageLeftLife;
        /// <summary>
        /// Counts bullets spent against the stage's total life, so CanFireBullet stops firing once
        /// as many bullets are out as there are life points; misses give a slot back and
        /// resetFiredBulletsNumber resyncs it.
        /// </summary>
        private int mCurrentStageFiredBullets;
        private int mCurrentStageTotalLife;
        /// <summary>
        /// UTC seconds when the last fail interstitial was shown; starting at 0 lets the first
        /// failure pass the cooldown check.
        /// </summary>
        private long mLastPlayInterAdTimeAfterFail = 0;
        /// <summary>
        /// Continues used in this level, compared with the remote save-me limit; reset by
        /// mClearGameData.
        /// </summary>
        private int continueTimes;

        public StoneBlastGameManager()
        {
            mLoadLocalSavedData();
        }

        #region events

        public event Action<int> ScoreDidUpdate;

        public event Action<int> BestScoreDidUpdate;

        public event Action<int> PlatformDidChange;

        public event Action<float> EnergyDidUpdate;

        public event Action<float> StageProgressUpdate;

        #endregion

        #region public getters

        public float CurrentEnergy
        {
            get
            {
                // mEnergyState is only created in mConfigEnergyState, so reading this before
                // LoadGameData throws.
                return mEnergyState.CurrentEnergy;
            }
        }

        public float StageProgress
        {
            get
            {
                // Fraction of the stage life removed, e.g. total 13 and 5 left gives 1 - 5/13 ≈
                // 0.615; negative left life pushes it above 1.
                return 1f - ((float)CurrentStageLeftLife / (float)mCurrentStageTotalLife);
            }
        }

        #endregion

        #region getting and configuring logic & game data

        private void mLoadLocalSavedData()
        {
            BestScore = PlayerPrefs.GetInt("stone_blast_best_score_key", 0);
            CurrentLevel = PlayerPrefs.GetInt("stone_blast_current_level_key", 0);
        }

        public void LoadGameData()
        {
            // The data manager must load the level before the play and build data lookups below
            // are made.
            Singleton<StoneBlastDataManager>.Instance.LoadGameData(CurrentLevel);
            Singleton<StoneBlastDataManager>.Instance.loadCloudConfigs();

            GamePlayData = Singleton<StoneBlastDataManager>.Instance.GetLevelPlayData(CurrentLevel);
            CurrentLevelBuildData = Singleton<StoneBlastDataManager>.Instance.GetLevelData(CurrentLevel);

            mConfigEnergyState();
        }

        private void mConfigEnergyState()
        {
            // The energy component lives on its own new GameObject, and its callback is relayed to
            // EnergyDidUpdate only when there are subscribers.
            var energyStateGo = new UnityEngine.GameObject("EnergyState");
            mEnergyState = energyStateGo.AddComponent<StoneBlastEnergyState>();
            mEnergyState.GamePlayData = GamePlayData;
            mEnergyState.SetEnergyUpdateCallback((float energy) =>
            {
                if (EnergyDidUpdate != null)
                {
                    EnergyDidUpdate(energy);
                }
            });
        }

        #endregion

        #region game functions

        public bool CanFireBullet()
        {
            if (GameState == StoneBlastGameState.ready
                || GameState == StoneBlastGameState.playing_interactive)
            {
                // E.g. with a total life of 13 and 13 bullets counted, no more bullets can be
                // fired until a miss or resync lowers the count.
                if (mCurrentStageFiredBullets < mCurrentStageTotalLife)
                {
                    return true;
                }
            }
            return false;
        }

        public void PrepareGame(int level)
        {
            // Only a changed level is persisted and reloaded; replaying the same level keeps the
            // data already loaded.
            if (CurrentLevel != level)
            {
                CurrentLevel = level;
                UnityEngine.PlayerPrefs.SetInt("stone_blast_current_level_key", CurrentLevel);
                UnityEngine.PlayerPrefs.Save();

                GamePlayData = Singleton<StoneBlastDataManager>.Instance.GetLevelPlayData(CurrentLevel);
                CurrentLevelBuildData = Singleton<StoneBlastDataManager>.Instance.GetLevelData(CurrentLevel);
                mEnergyState.GamePlayData = GamePlayData;
            }

            // Checked before mClearGameData, which clears the energy, so the log records full
            // energy carried over from the last level.
            if (CurrentEnergy >= 1.0f)
            {
                Singleton<EventLogger>.Instance.LogEvent("empty_laser", "result", "level_up");
            }

            // Resets CurrentStage to 0, so the life computed next is for the first stage.
            mClearGameData();

            mCurrentStageTotalLife = mTotalLife(CurrentStage);
            mCurrentStageFiredBullets = 0;
            CurrentStageLeftLife = mCurrentStageTotalLife;

            // Firing is blocked until BuildScene's completion callback switches the state to
            // ready.
            GameState = StoneBlastGameState.preparing;

            this.mSceneOperator.BuildScene(CurrentLevelBuildData, GamePlayData, () =>
            {
                GameState = StoneBlastGameState.ready;
            });

            // The start view is created once and reused on later levels.
            if (mStartView == null)
            {
                mStartView = WindowManagerV2.ShowView("StoneBlastStartView", Layer.STONE_BLAST_WIN, true, titleBar: false).GetComponent<StoneBlastStartView>();
            }
            mStartView.BecomeReady();

            Singleton<EventLogger>.Instance.OnStartGameLevel("level_" + CurrentLevel);
        }

        public void DidStartGame()
        {
            mStartView.BecomePlaying();
            GameState = StoneBlastGameState.playing_interactive;
            Singleton<EventLogger>.Instance.LogEvent("FPS","first_fire", ((int)(GetFPS.FPS+ 0.5f)).ToString(), eventId: "sb_first_fire_bullet");
        }

        //used for multiple taps to fire
        public Boolean DidTapToFire()
        {
            // Only the state is checked here, not the fired-bullet count.
            if (GameState == StoneBlastGameState.playing_interactive
                || GameState == StoneBlastGameState.ready)
            {
                this.mSceneOperator.FireABullet();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets stage counters, energy and continues; CurrentScore and GameState are left as they
        /// are.
        /// </summary>
        private void mClearGameData()
        {
            CurrentStage = 0;
            CurrentStageLeftLife = 0;
            mCurrentStageFiredBullets = 0;
            this.mEnergyState.Clear();

            continueTimes = 0;
        }

        public void DidFireBullet()
        {
            // The first bullet fired from ready starts the game, and DidStartGame already switches
            // the state to playing_interactive.
            if (GameState == StoneBlastGameState.ready)
            {
                DidStartGame();

                GameState = StoneBlastGameState.playing_interactive;
            }
            this.mEnergyState.StartFiring();
            mCurrentStageFiredBullets++;

            LogBulletsNumber("did fire a bullet");
        }

        public void DidEndFiring()
        {
            if (this.mEnergyState != null)
            {
                this.mEnergyState.EndFiring();
            }
        }

        public void DidHitNothing()
        {
            // A missed bullet frees its slot, so CanFireBullet allows another shot.
            mCurrentStageFiredBullets--;

            LogBulletsNumber("did hit nothing");
        }

        public void DidHitStone()
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
            CurrentStageLeftLife -= this.GamePlayData.bullet.damageToStone;

            updateTowerLife();

            mAddScore(this.GamePlayData.scoreConfig.stoneScore);

            LogBulletsNumber("did hit a stone");
            Singleton<EventLogger>.Instance.LogEvent("FPS","first_hit_Stone", ((int)(GetFPS.FPS+ 0.5f)).ToString(), eventId:"sb_first_hit_stone");

            // Integer division plus exact equality, e.g. total 13 logs only when exactly 6 life is
            // left.
            if (CurrentStageLeftLife == mCurrentStageTotalLife / 2)
            {
                Singleton<EventLogger>.Instance.LogEvent("FPS","first_hit_half", ((int)(GetFPS.FPS + 0.5f)).ToString(), eventId:"sb_first_hit_half_stone");
            }

            // && binds tighter than ||; total life is stones × stone life plus the coin or chest
            // life, so e.g. 5 stones × 2 + coin 3 = 13, and the obstacles lower when exactly 3 is
            // left, i.e. all stones are gone.
            var lowerObstacle = IsCurrentBossStage() && CurrentStageLeftLife == this.GamePlayData.lifeConfig.chest
            || !IsCurrentBossStage() && CurrentStageLeftLife == this.GamePlayData.lifeConfig.coin;
            if (lowerObstacle)
            {
                this.mSceneOperator.LowerObstacles(CurrentStage);
            }
        }

        public void DidThunderHitStone(int hitcount)
        {
            if (GameState == StoneBlastGameState.game_end)
            {
                return;
            }
            Singleton<EventLogger>.Instance.LogEvent("FPS","first_energy_hit_stone", ((int)(GetFPS.FPS+ 0.5f)).ToString(), eventId:"sb_first_energy_hit_stone");
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Midium);

            CurrentStageLeftLife -= hitcount;

            // FireThunder switched to playing_non_interactive; the thunder hit hands control back
            // to the player.
            GameState = StoneBlastGameState.playing_interactive;

            // Thunder removes life without a per-bullet count, so the counter is rebuilt from the
            // life spent.
            resetFiredBulletsNumber();
            updateTowerLife();

            // On a boss stage any life at or below the chest value lowers obstacles; on other
            // stages life must equal the coin value exactly.
            var lowerObstacle = IsCurrentBossStage() && CurrentStageLeftLife <= this.GamePlayData.lifeConfig.chest
                                || !IsCurrentBossStage() && CurrentStageLeftLife == this.GamePlayData.lifeConfig.coin;
            if (lowerObstacle)
            {
                this.mSceneOperator.LowerObstacles(CurrentStage);
            }
        }

        public void DidHitCoins()
        {
            if (GameState == StoneBlastGameState.game_end)
            {
                return;
            }

            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);

            Singleton<StoneBlastCoinsDataManager>.Instance.AddCoins(this.GamePlayData.coinReward.coin);

            mAddScore(this.GamePlayData.scoreConfig.coinScore);

            CurrentStageLeftLife -= this.GamePlayData.bullet.damageToCoins;

            updateTowerLife();

            // Clearing the coin's share ends the stage; the next stage's life is computed for
            // CurrentStage + 1, while CurrentStage itself advances only in the move callback.
            if (CurrentStageLeftLife <= 0)
            {
                // Non-interactive blocks firing while the scene moves to the next platform.
                GameState = StoneBlastGameState.playing_non_interactive;
                mCurrentStageTotalLife = mTotalLife(CurrentStage + 1);
                CurrentStageLeftLife = mCurrentStageTotalLife;

                this.mSceneOperator.MoveToPlatform(CurrentStage, () =>
                {
                    TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
                    GameState = StoneBlastGameState.playing_interactive;
                    CurrentStage++;
                    updateTowerLife();

                    // Bullets of the old stage are forgotten once the new platform is active.
                    mCurrentStageFiredBullets = 0;
                    if (PlatformDidChange != null)
                    {
                        PlatformDidChange(CurrentStage);
                    }
                });
            }
        }

        public void DidHitChest()
        {
            if (GameState == StoneBlastGameState.game_end)
            {
                return;
            }

            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);

            mAddScore(this.GamePlayData.scoreConfig.chestScore);
            CurrentStageLeftLife -= this.GamePlayData.bullet.damageToChest;

            updateTowerLife();

            // The chest sits on the boss stage, so emptying its life passes the level.
            if (CurrentStageLeftLife <= 0)
            {
                mHandlerPassGame();
            }
        }

        public void DidThunderHitChest()
        {
            if (GameState == StoneBlastGameState.game_end)
            {
                return;
            }

            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);

            // Score scales with thunder damage, e.g. chest score 50 × damage 3 = 150, and life is
            // clamped at 0.
            mAddScore(this.GamePlayData.scoreConfig.chestScore * this.GamePlayData.thunder.damageToChest);
            CurrentStageLeftLife = Mathf.Max(0, CurrentStageLeftLife - this.GamePlayData.thunder.damageToChest);
            GameState = StoneBlastGameState.playing_interactive;

            resetFiredBulletsNumber();

            updateTowerLife();

            if (CurrentStageLeftLife <= 0)
            {
                mHandlerPassGame();
            }
        }

        /// <summary>
        /// Logs success, then plays the chest animation; its callback ends the game and shows the
        /// passed view, directly when ads are removed or after the ad callback regardless of its
        /// success flag.
        /// </summary>
        private void mHandlerPassGame()
        {
            Singleton<EventLogger>.Instance.OnFinishGameLevel("level_" + CurrentLevel);

            GameState = StoneBlastGameState.playing_non_interactive;
            // The level is logged 1-based, e.g. CurrentLevel 0 logs "1_success".
            Singleton<EventLogger>.Instance.LogEvent(eventCategory: "user_path", parameterName: "level", parameterValue: $"{CurrentLevel + 1}_success");

            Singleton<EventLogger>.Instance.LogEvent(eventCategory: "play_game", parameterName: "action", parameterValue: "success");
            this.mSceneOperator.PlayChestAnimation(() =>
            {
                GameState = StoneBlastGameState.game_end;
                if (Singleton<StoneBlastIAPManager>.Instance.AdRemoved)
                {
                    WindowManagerV2.ShowView("StoneBlastLevelPassedView", Layer.STONE_BLAST_WIN, true, titleBar: true);
                }
                else
                {
                    Singleton<GiftAdsShow.GiftAdsShowManager>.Instance.ShowAdAfterFinishStage("stone_blast_passed", CurrentLevel, (success) =>
                    {
                        WindowManagerV2.ShowView("StoneBlastLevelPassedView", Layer.STONE_BLAST_WIN, true, titleBar: true);
                    });
                }

            });
        }

        public void DidHitObstacle()
        {
            // Only the first obstacle hit during interactive play counts; setting game_end below
            // ignores further hits.
            if (GameState != StoneBlastGameState.playing_interactive)
            {
                return;
            }
            GameState = StoneBlastGameState.game_end;

            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Midium);
            StoneBlastSoundPlayer.PlayHitObstacle();

            // After 0.05 s a save-me view is offered if a rewarded video is ready and continues
            // are below the remote limit; otherwise the level fails.
            MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
            {
                bool isVideoReady = GiftVideoAds.GiftVideoAdsHelper.Instance.IsVideoReady("global");

                Singleton<EventLogger>.Instance.LogEvent("video_states", "state","after_game_" +( isVideoReady?"fill":"notfill"));

                if (isVideoReady && continueTimes < Singleton<GiftClient.GiftConfigCache>.Instance.RemoteConfig.misc_config.level_save_me_times )
                {
                    Singleton<EventLogger>.Instance.LogEvent("show_save_me_times", "", "");
                    WindowManagerV2.ShowView("StoneBlastLevelContinueView", Layer.STONE_BLAST_WIN, true, titleBar: true);
                }
                else
                {
                    DidFailGame();
                }

            }, 0.05f);
            // The failure is logged at once, before and regardless of any later continue.
            Singleton<EventLogger>.Instance.OnFailGameLevel("level_" + CurrentLevel);
        }

        public void ContinueToPlay()
        {
            // The player resumes the same stage, and the bullet count is rebuilt from the life
            // already spent.
            continueTimes++;
            GameState = StoneBlastGameState.playing_interactive;
            resetFiredBulletsNumber();
        }

        public void DidFailGame()
        {
            Singleton<EventLogger>.Instance.LogEvent("play_game", "action", "fail");

            GameState = StoneBlastGameState.game_end;

            long currentTimeSecs = TimeUtils.GetCurrentUTSeconds();

            // An interstitial is tried only without ad removal and once the remote cooldown in
            // seconds has passed since the last one shown.
            if (!Singleton<StoneBlastIAPManager>.Instance.AdRemoved && currentTimeSecs - mLastPlayInterAdTimeAfterFail >= Singleton<GiftClient.GiftConfigCache>.Instance.RemoteConfig.misc_config.level_fail_show_ads_limit_time)
            {
                if (GiftInterstitialAds.GiftInterstitialHelper.Instance.IsInterstitialReady("global"))
                {
                    // The failed view is shown from the dismiss handler, after the ad closes.
                    GiftInterstitialAds.GiftInterstitialHelper.Instance.SetInterstitialDidDismissHandler(mFinishWatchInterstitialAfterGameFail);
                    GiftInterstitialAds.GiftInterstitialHelper.Instance.ShowInterstitial("stone_blast_fail", "global");
                    // The cooldown restarts only when an ad is actually shown.
                    mLastPlayInterAdTimeAfterFail = currentTimeSecs;
                }
                else
                {
                    WindowManagerV2.ShowView("StoneBlastLevelFailedView", Layer.STONE_BLAST_WIN, true, titleBar: true);
                }
            }
            else
            {
                WindowManagerV2.ShowView("StoneBlastLevelFailedView", Layer.STONE_BLAST_WIN, true, titleBar: true);
            }
        }

        /// <summary>
        /// Signature matches the interstitial dismiss handler; its arguments are not used.
        /// </summary>
        private void mFinishWatchInterstitialAfterGameFail(string platform, string placementKey, string placementId)
        {
            WindowManagerV2.ShowView("StoneBlastLevelFailedView", Layer.STONE_BLAST_WIN, true, titleBar: true);
        }

        /// <summary>
        /// Needs full energy (1) during interactive play; reserves bullet slots for thunder damage
        /// before the scene fires it, and DidThunderHit* later resyncs the count.
        /// </summary>
        public bool FireThunder()
        {
            if (GameState == StoneBlastGameState.playing_interactive
                && CurrentEnergy >= 1)
            {
                if (IsCurrentBossStage() && CurrentStageLeftLife <= this.GamePlayData.lifeConfig.chest)
                {
                    mCurrentStageFiredBullets += 1;
                }
                else if (CurrentStageLeftLife <= this.GamePlayData.lifeConfig.coin)
                {
                    mCurrentStageFiredBullets += 1;
                }
                else
                {
                    // E.g. 10 life left, thunder stone damage 4, coin 3: adds Min(4, 9) = 4; the
                    // -1 keeps at least one slot below the total.
                    mCurrentStageFiredBullets += Math.Min(this.GamePlayData.thunder.damageToStone, CurrentStageLeftLife - 1);
                }
                GameState = StoneBlastGameState.playing_non_interactive;
                this.mSceneOperator.FireThunder();
                StoneBlastSoundPlayer.PlayFireThunder();
                this.mEnergyState.Clear();
                Singleton<EventLogger>.Instance.LogEvent("empty_laser", "result", "use_laser");
                return true;
            }
            return false;
        }

        #endregion

        #region private

        /// <summary>
        /// Non-positive scores are ignored; a new best is written with PlayerPrefs.SetInt without
        /// calling Save.
        /// </summary>
        private void mAddScore(int score)
        {
            if (score > 0)
            {
                CurrentScore += score;
                if (ScoreDidUpdate != null)
                {
                    ScoreDidUpdate(CurrentScore);
                }

                if (BestScore < CurrentScore)
                {
                    BestScore = CurrentScore;
                    if (BestScoreDidUpdate != null)
                    {
                        BestScoreDidUpdate(BestScore);
                    }
                    PlayerPrefs.SetInt("stone_blast_best_score_key", BestScore);
                }
            }
        }

        public bool IsCurrentBossStage()
        {
            return mIsBossStage(CurrentStage);
        }

        private bool mIsBossStage(int stage)
        {
            // The boss stage is the last stone arrangement of the level.
            return stage == this.CurrentLevelBuildData.StoneArrangements.Count - 1;
        }

        private int mTotalLife(int stage)
        {
            // E.g. 5 stones × stone life 2 = 10, plus coin 3 on a normal stage = 13.
            int total = this.CurrentLevelBuildData.StoneArrangements[stage].Stones.Count * GamePlayData.lifeConfig.stone;

            if (!mIsBossStage(stage))
            {
                total += GamePlayData.lifeConfig.coin;
            }
            else
            {
                total += GamePlayData.lifeConfig.chest;
            }

            return total;
        }

        private void updateTowerLife()
        {
            // The tower display never shows negative life.
            this.mSceneOperator.UpdateTowerLife(Math.Max(CurrentStageLeftLife, 0));

            if (this.StageProgressUpdate != null)
            {
                this.StageProgressUpdate(StageProgress);
            }
        }

        private void resetFiredBulletsNumber()
        {
            // E.g. total 13 with 8 left gives 5 bullets counted.
            mCurrentStageFiredBullets = mCurrentStageTotalLife - CurrentStageLeftLife;
        }

        /// <summary>
        /// Calls to this method compile only when DEBUG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void LogBulletsNumber(string appendix)
        {
        }

        #endregion

    }
}
