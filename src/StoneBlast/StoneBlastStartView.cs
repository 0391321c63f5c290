/*
 * Runs the main HUD through two phases driven from outside: BecomeReady shows the pre-round layout
 * and BecomePlaying shows the in-round one. Both read level, score, coin and energy values from
 * the game, coin and IAP manager singletons. The first BecomeReady also subscribes handlers to
 * their update events, so labels, the energy button and stage markers follow later changes. Side
 * buttons slide by their own width with DOTween, relative to where they stand, so show and hide
 * calls must alternate to bring them back home.
 */
using DG.Tweening;
using StoneBlast;
using UnityEngine;
using UnityEngine.UI;

namespace StoneBlast
{
    public class StoneBlastStartView : MonoBehaviour
    {
        [SerializeField]     GameObject settingButton;
        [SerializeField]     Button bulletStoreButton;
        [SerializeField]     Button noAdsButton;
        [SerializeField]     Text currentLevelCenterLabel;
        /// <summary>
        /// 当前平台字符显示
        /// </summary>
        [SerializeField]     Text currentLevelLabel;
        /// <summary>
        /// 下一个平台字符显示
        /// </summary>
        [SerializeField]     Text nextLevelLabel;
        [SerializeField]     Text coinLabel;
        /// <summary>
        /// Added at runtime in Awake; updateAllData and the coin handler drive it.
        /// </summary>
        private NumberIncreasingAnimation coinIncreasingAnimation;
        [SerializeField]     Text bestScoreLabel;
        [SerializeField]     Text currentScoreLabel;
        private NumberIncreasingAnimation scoreIncreasingAnimation;
        ///能量条
        [SerializeField]
        Image Energy;
        /// <summary>
        /// 能量条内部背景
        /// </summary>
        [SerializeField]
        Image fullEnergy;
        /// <summary>
        /// 能量条图片动态更改
        /// </summary>
        Sprite energyBg;
        /// <summary>
        /// Both energy sprites come from the GameUI atlas in Awake; the shown sprite swaps when
        /// energy crosses 1.
        /// </summary>
        Sprite energyFullBg;
        /// <summary>
        /// Energy value from the previous updateEnergy call, starting at 0; it is compared with the
        /// new value to detect a crossing of the full mark 1.
        /// </summary>
        private float energyAmount;
        /// <summary>
        /// Set after the first BecomeReady so the event handlers are not added again.
        /// </summary>
        private bool dataBound;
        /// <summary>
        /// 所有关卡显示
        /// </summary>
        private GameObject childPoints;
        [SerializeField]
        private GameObject tapToFireButton;

        /// <summary>
        /// Looping pulse on fullEnergy while energy is full; it is killed when energy drops below
        /// 1.
        /// </summary>
        DG.Tweening.Tweener energyAnimation;
        /// <summary>
        /// Holds the score label's pop-back tween from the latest score update.
        /// </summary>
        DG.Tweening.Tweener scoreAnimation;

        /// <summary>
        /// Stage markers and slider, laid out in BecomePlaying and fed by the coin and
        /// stage-progress events.
        /// </summary>
        [SerializeField]     StoneBlastLevelProgress stageProgress;

        private Vector3 energyButtonOriginalPosition;

        public float changeSpeed = 0.015f;

        /// <summary>
        /// Hides the energy button and adds both counters before BecomeReady or any bound handler
        /// can use them, then starts the entry animation.
        /// </summary>
        private void Awake()
        {
            Energy.gameObject.SetActive(false);
            energyBg = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("energy_bg", "GameUI");
            energyFullBg = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("energy_full", "GameUI");
            coinIncreasingAnimation = coinLabel.gameObject.AddComponent<NumberIncreasingAnimation>();
            scoreIncreasingAnimation = currentScoreLabel.gameObject.AddComponent<NumberIncreasingAnimation>();
            AnimationSequence();
        }

        public void BecomeReady()
        {
            // Label colors come from the second stone material of each level's theme. Level data
            // for CurrentLevel + 1 must exist, and its theme must list at least two materials.
            Material nextMaterial = StoneBlastGameResourceLoader.LoadMaterial(Singleton<StoneBlastDataManager>.Instance.GetLevelData(Singleton<StoneBlastGameManager>.Instance.CurrentLevel + 1).Theme.StoneMaterials[1]);
            nextLevelLabel.color = nextMaterial.color;

            Material currentMaterial = StoneBlastGameResourceLoader.LoadMaterial(Singleton<StoneBlastDataManager>.Instance.GetLevelData(Singleton<StoneBlastGameManager>.Instance.CurrentLevel).Theme.StoneMaterials[1]);
            currentLevelLabel.color = currentMaterial.color;

            // Values are pushed first so the labels are right before the handlers take over.
            updateAllData();
            // The handlers are subscribed on the first call only; later rounds reuse them.
            if (!dataBound)
            {
                bindingDataUpdating();
                stageProgress.UpdateProgress();
                dataBound = true;
            }

            // Ready layout: settings, best score, tap-to-fire and the centered level label are
            // visible; the in-round score, level labels and stage progress are hidden.
            settingButton.SetActive(true);
            bestScoreLabel.gameObject.SetActive(true);
            tapToFireButton.SetActive(true);
            currentScoreLabel.gameObject.SetActive(false);
            currentLevelCenterLabel.gameObject.SetActive(true);
            nextLevelLabel.gameObject.SetActive(false);
            currentLevelLabel.gameObject.SetActive(false);
            stageProgress.gameObject.SetActive(false);
            // The bullet store slides right and the no-ads button slides left by their widths; the
            // energy button slides out only if it is currently shown.
            mAnimateBulletStoreShow();
            mAnimateNoAdsButtonShow();
            mAnimateEnergyButtonHide();
        }

        #region DOTween动画
        //在用自定义动画的地方加入动画DOTween的过渡动画

        //直接组合动画，0.05秒挨着来,先变大再恢复，
        public void AnimationSequence()
        {
            // Appended tweens run back to back: the center label from 0 to 0.1 s, then the best
            // score from 0.1 to 0.2 s, each growing from 0 past 1.1 and back to 1. Tap-to-fire is
            // placed at the absolute times 0.4 s and 0.45 s.
            DG.Tweening.Sequence animation = DOTween.Sequence();
            currentLevelCenterLabel.transform.localScale = Vector3.zero;
            animation
                .Append(currentLevelCenterLabel.transform.DOScale(Vector3.one * 1.1f, 0.05f))
                .Append(currentLevelCenterLabel.transform.DOScale(Vector3.one, 0.05f));

            bestScoreLabel.transform.localScale = Vector3.zero;
            animation
            .Append(bestScoreLabel.transform.DOScale(Vector3.one * 1.1f, 0.05f))
            .Append(bestScoreLabel.transform.DOScale(Vector3.one, 0.05f));

            tapToFireButton.transform.localScale = Vector3.zero;
            animation.Insert(0.4f, tapToFireButton.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            animation.Insert(0.45f, tapToFireButton.transform.DOScale(Vector3.one, 0.05f));
        }

        /// <summary>
        /// Acts only while ads are not removed. It slides the button left by its width from its
        /// current spot, and the hide variant's move right undoes this.
        /// </summary>
        void mAnimateNoAdsButtonShow()
        {
            if (!Singleton<StoneBlastIAPManager>.Instance.AdRemoved)
            {
                noAdsButton.gameObject.SetActive(true);
                Vector3 originalPosition = noAdsButton.GetComponent<RectTransform>().localPosition;
                float width = noAdsButton.GetComponent<RectTransform>().sizeDelta.x;
                noAdsButton.GetComponent<RectTransform>().DOLocalMoveX(originalPosition.x - width, 0.3f).SetEase(Ease.InQuad);
            } else
            {
                noAdsButton.gameObject.SetActive(false);
            }
            
        }

        /// <summary>
        /// Reactivates the button when ads are still on, so it stays visible while it slides right.
        /// </summary>
        void mAnimateNoAdsButtonHide()
        {
            if (!Singleton<StoneBlastIAPManager>.Instance.AdRemoved)
            {
                noAdsButton.gameObject.SetActive(true);
                Vector3 originalPosition = noAdsButton.GetComponent<RectTransform>().localPosition;
                float width = noAdsButton.GetComponent<RectTransform>().sizeDelta.x;
                noAdsButton.GetComponent<RectTransform>().DOLocalMoveX(originalPosition.x + width, 0.3f).SetEase(Ease.InQuad);
            } else
            {
                noAdsButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Moves right by its width from wherever it stands; the hide called in BecomePlaying moves
        /// it back left.
        /// </summary>
        void mAnimateBulletStoreShow()
        {
            bulletStoreButton.gameObject.SetActive(true);
            Vector3 originalPosition = bulletStoreButton.GetComponent<RectTransform>().localPosition;
            float width = bulletStoreButton.GetComponent<RectTransform>().sizeDelta.x;
            bulletStoreButton.GetComponent<RectTransform>().DOLocalMoveX(originalPosition.x + width, 0.3f).SetEase(Ease.InQuad);
        }

        void mAnimateBulletStoreHide()
        {
            bulletStoreButton.gameObject.SetActive(true);
            Vector3 originalPosition = bulletStoreButton.GetComponent<RectTransform>().localPosition;
            float width = bulletStoreButton.GetComponent<RectTransform>().sizeDelta.x;
            bulletStoreButton.GetComponent<RectTransform>().DOLocalMoveX(originalPosition.x - width, 0.3f).SetEase(Ease.InQuad);
        }

        /// <summary>
        /// The isEnergyButtonShow guard means repeated calls move the button only once per state
        /// change.
        /// </summary>
        void mAnimateEnergyButtonShow()
        {
            if (!isEnergyButtonShow)
            {
                Energy.gameObject.SetActive(true);
                Vector3 originalPosition = Energy.GetComponent<RectTransform>().localPosition;
                float width = Energy.GetComponent<RectTransform>().sizeDelta.x;
                Energy.GetComponent<RectTransform>().DOLocalMoveX(originalPosition.x + width, 0.3f).SetEase(Ease.InQuad);
                isEnergyButtonShow = true;
            }
        }
        /// <summary>
        /// Starts true, so the first hide (from BecomeReady) slides the button out and allows a
        /// later show.
        /// </summary>
        bool isEnergyButtonShow = true;

        void mAnimateEnergyButtonHide()
        {
            if (isEnergyButtonShow)
            {
                Energy.gameObject.SetActive(true);
                Vector3 originalPosition = Energy.GetComponent<RectTransform>().localPosition;
                float width = Energy.GetComponent<RectTransform>().sizeDelta.x;
                Energy.GetComponent<RectTransform>().DOLocalMoveX(originalPosition.x - width, 0.3f).SetEase(Ease.InQuad);
                isEnergyButtonShow = false;
            }
        }
        #endregion

        /// <summary>
        /// Sets the in-round layout; stage progress is activated before InitLevelProgressPoints
        /// lays out its markers.
        /// </summary>
        public void BecomePlaying()
        {
            //目前进度为0
            stageProgress.transform.GetComponent<Slider>().value = 0;
            currentLevelCenterLabel.gameObject.SetActive(false);
            currentScoreLabel.gameObject.SetActive(true);
            settingButton.SetActive(false);
            // Deactivated here, then reactivated by mAnimateNoAdsButtonHide if ads are still on.
            noAdsButton.gameObject.SetActive(false);
            bestScoreLabel.gameObject.SetActive(false);
            tapToFireButton.SetActive(false);
            Energy.gameObject.SetActive(true);

            stageProgress.gameObject.SetActive(true);
            nextLevelLabel.gameObject.SetActive(true);
            currentLevelLabel.gameObject.SetActive(true);
            mAnimateNoAdsButtonHide();
            mAnimateBulletStoreHide();
            stageProgress.InitLevelProgressPoints();
        }
        /// <summary>
        /// 用来更新各种显示自这
        /// </summary>
        void updateAllData()
        {
            // The counter's number is set directly so it shows the balance without animating;
            // later changes animate through SetTargetNumber.
            coinLabel.text = Singleton<StoneBlastCoinsDataManager>.Instance.CurrentCoins.ToString();
            coinIncreasingAnimation.SetCurrentNumber(Singleton<StoneBlastCoinsDataManager>.Instance.CurrentCoins);

            // CurrentLevel is zero-based: level 0 shows Lv 1 here and Lv 2 on the next-level
            // label.
            currentLevelCenterLabel.text = "Lv " + (Singleton<StoneBlastGameManager>.Instance.CurrentLevel + 1).ToString();
            currentLevelLabel.text = "Lv " + (Singleton<StoneBlastGameManager>.Instance.CurrentLevel + 1).ToString();
            nextLevelLabel.text = "Lv " + (Singleton<StoneBlastGameManager>.Instance.CurrentLevel + 2).ToString();

            //目前的分数数
            currentScoreLabel.text = Singleton<StoneBlastGameManager>.Instance.CurrentScore.ToString();

            //最大目标分数
            bestScoreLabel.text = "BEST " + Singleton<StoneBlastGameManager>.Instance.BestScore.ToString();
            //剩余的电池条目数
            updateEnergy(Singleton<StoneBlastGameManager>.Instance.CurrentEnergy);
        }
        //像Bool地址引用一样，动态的用对象的变化来更改显示


        /// <summary>
        /// 更新数据
        /// </summary>
        void bindingDataUpdating()
        {

            // Each score change animates the counter and pops the label to 1.2 scale, easing back
            // to 1 over 0.1 s.
            Singleton<StoneBlastGameManager>.Instance.ScoreDidUpdate += score =>
            {
                scoreIncreasingAnimation.SetTargetNumber(score, false);
                currentScoreLabel.GetComponent<RectTransform>().localScale = Vector3.one * 1.2f;
                scoreAnimation = currentScoreLabel.GetComponent<RectTransform>().DOScale(Vector3.one, 0.1f).SetEase(Ease.InElastic);
            };

            Singleton<StoneBlastGameManager>.Instance.BestScoreDidUpdate += score =>
            {
                bestScoreLabel.text = "BEST " + score.ToString();
            };

            // Coin changes also advance the stage markers.
            Singleton<StoneBlastCoinsDataManager>.Instance.CoinsDidUpdate += coins =>
            {
                coinIncreasingAnimation.SetTargetNumber(coins, false);
                stageProgress.ChangeProgressPoints();
            };

            Singleton<StoneBlastGameManager>.Instance.PlatformDidChange += stage =>
            {
                int levelNumber = Singleton<StoneBlastGameManager>.Instance.CurrentLevelBuildData.StoneArrangements.Count;
                int currentNumber = stage;
            };
            // After updateEnergy, the fill follows the manager's CurrentEnergy and the sprite is
            // picked again by the full mark: energy of 1 or more shows energyFullBg.
            Singleton<StoneBlastGameManager>.Instance.EnergyDidUpdate += energy => {
                updateEnergy(energy);
                fullEnergy.fillAmount = Singleton<StoneBlastGameManager>.Instance.CurrentEnergy;
                Energy.sprite = energy >= 1 ? energyFullBg : energyBg;
            };
        }
        /// <summary>
        /// 更新电量显示
        /// </summary>
        /// <param name="energy"></param>
        void updateEnergy(float energy)
        {
            // A fall from full (for example 1 to 0.2) means the laser was used. The sprite
            // reverts, and shoot_chest is logged when this is a boss stage whose remaining life is
            // at most lifeConfig.chest, otherwise shoot_tower. The pulse stops at normal scale.
            if (energyAmount >= 1 && energy < 1)
            {
                Energy.sprite = energyBg;

                //耐久新增
                int durabilityAmount = Singleton<StoneBlastGameManager>.Instance.GamePlayData.lifeConfig.chest;
                bool isChest = Singleton<StoneBlastGameManager>.Instance.IsCurrentBossStage() && Singleton<StoneBlastGameManager>.Instance.CurrentStageLeftLife <= durabilityAmount;

                Singleton<EventLogger>.Instance.LogEvent("refill_laser", "result", isChest ? "shoot_chest" : "shoot_tower");
                
                if (energyAnimation != null)
                {
                    energyAnimation.Kill();
                    fullEnergy.GetComponent<RectTransform>().localScale = Vector3.one;
                }
            }

            // A rise to full (for example 0.7 to 1) swaps the sprite, slides the button in and
            // starts an endless yoyo pulse to 1.15. Changes that stay on one side, such as 0.4 to
            // 0.7, only update the fill.
            if (energyAmount < 1 && energy >= 1)
            {
                Energy.sprite = energyFullBg;
                mAnimateEnergyButtonShow();
                energyAnimation = fullEnergy.GetComponent<RectTransform>().DOScale(new Vector3(1.15f, 1.15f), 0.3f).SetLoops(-1, LoopType.Yoyo);
            }
            fullEnergy.GetComponent<RectTransform>().localScale = Vector3.one;
            // Stored last so the next call compares against this value.
            energyAmount = energy;
            fullEnergy.fillAmount = energyAmount;
        }


        #region OnClick
        public void OnSettingClick()
        {
            WindowManagerV2.ShowView("StoneBlastSettingView");
        }

        public void OnNoAdsClick()
        {
            // The callback clears itself after hiding the button, so it runs only once.
            Singleton<StoneBlastIAPManager>.Instance.DidRemoveAds = () =>
            {
                noAdsButton.gameObject.SetActive(false);
                Singleton<StoneBlastIAPManager>.Instance.DidRemoveAds = null;
            };
            WindowManagerV2.ShowView("StoneBlastNoAdsView");
            Singleton<EventLogger>.Instance.LogEvent("click_no_ads", string.Empty, string.Empty);
            transform.GetComponent<Canvas>().enabled = true;
        }

        public void OnCoinClick()
        {
            Debug.Log("did click coin");
        }

        public void OnBulletStoreClick()
        {
            WindowManagerV2.ShowView("StoneBlastBulletStoreView");
            Singleton<EventLogger>.Instance.LogEvent("buy_bullet", string.Empty, string.Empty);
        }

        /// <summary>
        /// Ons the energy click.
        /// </summary>
        public void OnEnergyClick()
        {
            // Hides the energy button only when FireThunder reports success.
            if (Singleton<StoneBlastGameManager>.Instance.FireThunder())
            {
                mAnimateEnergyButtonHide();
            }
        }

        public void OnTapToFireClick()
        {
            tapToFireButton.SetActive(false);
        }
        #endregion
    }
}
