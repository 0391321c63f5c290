/*
 * Offers a timed chance to keep playing after a loss by watching a rewarded video. Start launches
 * a five-second countdown coroutine, the ring drain in Update and an intro tween; if the timer
 * reaches zero the view closes and the game is failed. OnContinue closes the view and plays a
 * video whose callbacks either resume play through StoneBlastGameManager or fail the game, while
 * OnGiveUp fails it at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GiftVideoAds;

namespace StoneBlast
{
    public class StoneBlastLevelContinueView : MonoBehaviour
    {
        [SerializeField]
        Text cdTime;
        [SerializeField]
        Image circle;
        [SerializeField]
        Image alertBg;
        [SerializeField]
        Image circle_bg;
        [SerializeField]
        Text coodown;
        [SerializeField]
        Text Title;
        [SerializeField]
        Button yesBtn;
        [SerializeField]
        Button giveUpBtn;
        /// <summary>
        /// Fraction of the ring removed per second; 0.2 empties a full ring in 5 seconds, matching
        /// the five seconds in leftTime.
        /// </summary>
        float decreaseRate;
        int leftTime = 5;
        float fillAmount = 1.0f;

        void Start()
        {
            decreaseRate = 0.2f;
            StartCoroutine(cd());  
            AnimationSequence();
        }

        /// <summary>
        /// Waits before each decrement, so the label first changes one second in; on the fifth tick
        /// the value reaches 0, the view closes and DidFailGame runs.
        /// </summary>
        private IEnumerator cd()
        {
            while (this.leftTime > 0)
            {
                yield return new WaitForSeconds(1.0f);
                this.leftTime--;
                this.cdTime.text = this.leftTime.ToString();
                if (this.leftTime == 0)
                {
                    WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);
                    Singleton<StoneBlastGameManager>.Instance.DidFailGame();
                }
            }
        }

        // 针对圆环做动画
        void Update()
        {
            // fillAmount keeps falling below zero, and Max clamps only what the image receives;
            // after 2.5 s fillAmount is 0.5, showing half the ring.
            fillAmount -= Time.deltaTime * decreaseRate;
            this.circle.fillAmount = Mathf.Max(0f, fillAmount);
        }

        /// <summary>
        /// Each element is set to scale zero before its tween is appended, so it stays hidden until
        /// its turn. After the 0.1 s fade, six pops of 0.1 s each run in order and end at 0.7 s;
        /// the give-up label fade is inserted at 0.9 s, after all of them.
        /// </summary>
        public void AnimationSequence()
        {
            Sequence _seq = DOTween.Sequence();
            _seq.Append(transform.GetComponent<Image>().DOFade(0.6f, 0.1f));
            Title.transform.localScale = Vector3.zero;
            _seq.Append(Title.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(Title.transform.DOScale(Vector3.one, 0.05f));
            circle.transform.localScale = Vector3.zero;
            _seq.Append(circle.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(circle.transform.DOScale(Vector3.one, 0.05f));
            alertBg.transform.localScale = Vector3.zero;
            _seq.Append(alertBg.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(alertBg.transform.DOScale(Vector3.one, 0.05f));
            circle_bg.transform.localScale = Vector3.zero;
            _seq.Append(circle_bg.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(circle_bg.transform.DOScale(Vector3.one, 0.05f));
            cdTime.transform.localScale = Vector3.zero;
            _seq.Append(cdTime.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(cdTime.transform.DOScale(Vector3.one, 0.05f));
            yesBtn.transform.localScale = Vector3.zero;
            _seq.Append(yesBtn.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(yesBtn.transform.DOScale(Vector3.one, 0.05f));
            _seq.Insert(0.9f, giveUpBtn.transform.GetChild(0).GetComponent<Text>().DOFade(0.7f, 0.1f));
        }
        /// <summary>
        /// Static, so every instance shares it and nothing here resets it; it numbers each rewarded
        /// revive since the type was loaded, giving "save_me_1", then "save_me_2" and so on.
        /// </summary>
        private static int reviveTimes = 0;

        public void OnContinue()
        {
            StopCoroutine("cd");
            WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);
            // Both handlers are set before PlayVideo so that the helper's callbacks for this play
            // reach this view.
            GiftVideoAdsHelper.Instance.SetVideoDidFinishHandler(videoDidFinish);
            GiftVideoAdsHelper.Instance.SetVideoWillPlayHandler(videoWillPlay);
            GiftVideoAdsHelper.Instance.PlayVideo("stone_blast_continue", "global");
            Singleton<EventLogger>.Instance.LogEvent("click_save_me_page", "action", "save_me");
        }

        public void OnGiveUp()
        {
            StopCoroutine("cd");
            WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);
            Singleton<StoneBlastGameManager>.Instance.DidFailGame();
            Singleton<EventLogger>.Instance.LogEvent("click_save_me_page", "action", "close");
        }

        private void videoWillPlay(GiftVideoAdType platform, string placementId, string errorMsg)
        {
            // Any non-empty error message fails the game at once instead of waiting for a reward.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                Singleton<StoneBlastGameManager>.Instance.DidFailGame();
            }
        }

        private void videoDidFinish(GiftVideoAdType platform, string placementId, bool hasReward)
        {
            // Only a reward resumes play; a finished video without one fails the game, as giving
            // up does.
            if (hasReward)
            {
                Singleton<StoneBlastGameManager>.Instance.ContinueToPlay();

                // events
                reviveTimes++;
                Singleton<EventLogger>.Instance.LogEvent("save_me_times", "result", "save_me_" + reviveTimes);
                int level = Singleton<StoneBlastGameManager>.Instance.CurrentLevel;
                Singleton<EventLogger>.Instance.LogWatchVideo(platform.ToString(), placementId, "save_me_at_level_" + level);
                Singleton<EventLogger>.Instance.OnGameUse("sb_save_me", 1, 1d);
            }
            else
            {
                Singleton<StoneBlastGameManager>.Instance.DidFailGame();
            }
        }
    } //StoneBlastLevelContinueView class
} //StoneBlast namespace
