/*
 * Shows the result of a passed level and moves the player on. Start fills the labels and counts
 * the pass in a static counter; both buttons close the view, may force the no-ads offer, play the
 * transition view and prepare the next level. The offer appears when ads are not removed,
 * purchases are ready and the counter has reached the remote-configured frequency, and showing it
 * resets the counter.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace StoneBlast
{
    public class StoneBlastLevelPassedView : MonoBehaviour
    {
        [SerializeField]
        Text levelLabel;
        [SerializeField]
        Text title;
        [SerializeField]
        Text scoreLabel;
        [SerializeField]
        Text bestScoreLabel;
        [SerializeField]
        Button nextBtn;
        [SerializeField]
        Button homeBtn;

        /// <summary>
        /// Static, so passes add up across every instance of this view until mCheckToShowNoAdsView
        /// resets it.
        /// </summary>
        private static int passLevelTimesSinceLastNoAdsViewShown = 0;

        void Start()
        {
            // Shows CurrentLevel plus one, so a CurrentLevel of 0 reads "LEVEL 1"; the buttons
            // also prepare CurrentLevel + 1.
            levelLabel.text = string.Format("LEVEL {0}", Singleton<StoneBlastGameManager>.Instance.CurrentLevel + 1);
            scoreLabel.text = Singleton<StoneBlastGameManager>.Instance.CurrentScore.ToString();
            bestScoreLabel.text = "BEST " + Singleton<StoneBlastGameManager>.Instance.BestScore.ToString();

            // Counted when the view starts, before any button checks it, so the pass just shown
            // already counts toward the offer.
            passLevelTimesSinceLastNoAdsViewShown++;
            AnimationSequence();
        }

        /// <summary>
        /// After a 0.1 s fade, the title, level, score, best and next elements pop in order, 0.1 s
        /// each, ending at 0.6 s. Both home button tweens are placed at 0.5 s, when the next button
        /// starts.
        /// </summary>
        public void AnimationSequence()
        {
            Sequence _seq = DOTween.Sequence();
            _seq.Append(transform.GetComponent<Image>().DOFade(0.6f, 0.1f));
            title.transform.localScale = Vector3.zero;
            _seq.Append(title.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(title.transform.DOScale(Vector3.one, 0.05f));
            levelLabel.transform.localScale = Vector3.zero;
            _seq.Append(levelLabel.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(levelLabel.transform.DOScale(Vector3.one, 0.05f));
            scoreLabel.transform.localScale = Vector3.zero;
            _seq.Append(scoreLabel.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(scoreLabel.transform.DOScale(Vector3.one, 0.05f));
            bestScoreLabel.transform.localScale = Vector3.zero;
            _seq.Append(bestScoreLabel.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(bestScoreLabel.transform.DOScale(Vector3.one, 0.05f));
            nextBtn.transform.localScale = Vector3.zero;
            _seq.Append(nextBtn.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(nextBtn.transform.DOScale(Vector3.one, 0.05f));
            homeBtn.transform.localScale = Vector3.zero;
            _seq.Insert(0.5f, homeBtn.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Insert(0.5f, homeBtn.transform.DOScale(Vector3.one, 0.05f));
        }

        public void OnNextClick()
        {
            WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);

            // Check To Show No Ads Victory View
            mCheckToShowNoAdsView();

            StoneBlastTransitionView transitionView = WindowManagerV2.ShowView("StoneBlastTransitionView", Layer.STONE_BLAST_WIN, true, true, true, 0).GetComponent<StoneBlastTransitionView>();
            transitionView.Play();
            // Prepares the level after the one just passed, for example level 3 after passing
            // level 2.
            int level = Singleton<StoneBlastGameManager>.Instance.CurrentLevel + 1;
            Singleton<StoneBlastGameManager>.Instance.PrepareGame(level);
            Singleton<EventLogger>.Instance.LogEvent("start_game", "result", level.ToString());
        }

        /// <summary>
        /// Does the same as OnNextClick: the home button also goes straight on to the next level.
        /// </summary>
        public void OnHomeClick()
        {
            WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);

            // Check To Show No Ads Victory View
            mCheckToShowNoAdsView();

            StoneBlastTransitionView transitionView = WindowManagerV2.ShowView("StoneBlastTransitionView", Layer.STONE_BLAST_WIN, true, true, true, 0).GetComponent<StoneBlastTransitionView>();
            transitionView.Play();
            int level = Singleton<StoneBlastGameManager>.Instance.CurrentLevel + 1;
            Singleton<StoneBlastGameManager>.Instance.PrepareGame(level);
            Singleton<EventLogger>.Instance.LogEvent("start_game", "result", level.ToString());
        }

        private void mCheckToShowNoAdsView()
        {
            bool adRemoved = Singleton<StoneBlastIAPManager>.Instance.AdRemoved;
            // When ads are removed or purchases are not ready, nothing is shown and the counter
            // keeps growing.
            if (!adRemoved && Singleton<GiftUnityIAP.GiftIAPHelper>.Instance.IsReadyForPurchase)
            {
                int frequence = Singleton<GiftClient.GiftConfigCache>.Instance.RemoteConfig.misc_config.no_ads_frequence;
                // With a frequency of 3 the offer shows on the third pass since it last appeared;
                // a frequency of 0 or less shows it on every eligible pass.
                if (passLevelTimesSinceLastNoAdsViewShown >= frequence)
                {
                    StoneBlastNoAdsView adsView = WindowManagerV2.ShowView("StoneBlastNoAdsView", Layer.STONE_BLAST_WIN, true, true, true, 0).GetComponent<StoneBlastNoAdsView>();
                    adsView.isForceShow = true;

                    Singleton<EventLogger>.Instance.LogEvent("force_show_no_ads", string.Empty, string.Empty);

                    // The counter resets only when the offer is actually shown.
                    passLevelTimesSinceLastNoAdsViewShown = 0;
                }
            }
        }
    }
}
