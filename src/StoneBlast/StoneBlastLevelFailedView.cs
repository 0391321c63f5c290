/*
 * Shows the score and best score after a lost level, logs the loss and animates the panel in.
 * Replay and Home both reset the current score to zero, close the view and prepare the same level
 * again; only Replay plays the transition view first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace StoneBlast
{
    public class StoneBlastLevelFailedView : MonoBehaviour
    {
        [SerializeField]
        Text title;
        [SerializeField]
        Text scoreLabel;
        [SerializeField]
        Text bestScoreLabel;
        [SerializeField]
        Button replayBtn;
        [SerializeField]
        Button homeBtn;

        void Start()
        {
            // Score and best are read once when the view starts, and the labels do not change
            // afterwards.
            scoreLabel.text = Singleton<StoneBlastGameManager>.Instance.CurrentScore.ToString();
            bestScoreLabel.text = "BEST  " + Singleton<StoneBlastGameManager>.Instance.BestScore.ToString();
            int level = Singleton<StoneBlastGameManager>.Instance.CurrentLevel;
            Singleton<EventLogger>.Instance.LogEvent("lose_game", "result", level.ToString());
            AnimationSequence();
        }

        /// <summary>
        /// After a 0.1 s fade, the title, score, best and replay elements pop in one after another,
        /// 0.1 s each, so replay runs from 0.4 to 0.5 s. The home button grows at 0.4 s and settles
        /// at 0.45 s, so it pops in together with replay.
        /// </summary>
        public void AnimationSequence()
        {
            Sequence _seq = DOTween.Sequence();
            _seq.Append(transform.GetComponent<Image>().DOFade(0.6f, 0.1f));
            title.transform.localScale = Vector3.zero;
            _seq.Append(title.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(title.transform.DOScale(Vector3.one, 0.05f));
            scoreLabel.transform.localScale = Vector3.zero;
            _seq.Append(scoreLabel.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(scoreLabel.transform.DOScale(Vector3.one, 0.05f));
            bestScoreLabel.transform.localScale = Vector3.zero;
            _seq.Append(bestScoreLabel.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(bestScoreLabel.transform.DOScale(Vector3.one, 0.05f));
            replayBtn.transform.localScale = Vector3.zero;
            _seq.Append(replayBtn.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            _seq.Append(replayBtn.transform.DOScale(Vector3.one, 0.05f));
            homeBtn.transform.localScale = Vector3.zero;
            _seq.Insert(0.4f, homeBtn.transform.DOScale(Vector3.one * 1.1f, 0.05f));
            // The return to 1 follows the overshoot to 1.1.
            _seq.Insert(0.45f, homeBtn.transform.DOScale(Vector3.one, 0.05f));
        }

        public void OnReplayClick()
        {
            // Zeroed before PrepareGame so the replayed level starts with no score.
            Singleton<StoneBlastGameManager>.Instance.CurrentScore = 0;
            WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);
            StoneBlastTransitionView transitionView = WindowManagerV2.ShowView("StoneBlastTransitionView", Layer.STONE_BLAST_WIN, true, true, true, 0).GetComponent<StoneBlastTransitionView>();
            transitionView.Play();
            int level = Singleton<StoneBlastGameManager>.Instance.CurrentLevel;
            Singleton<StoneBlastGameManager>.Instance.PrepareGame(level);
            Singleton<EventLogger>.Instance.LogEvent("replay_game", "result", level.ToString());
        }

        public void OnHomeClick()
        {
            // Same steps as OnReplayClick without the transition view, logged under the same event
            // name.
            Singleton<StoneBlastGameManager>.Instance.CurrentScore = 0;
            WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);
            int level = Singleton<StoneBlastGameManager>.Instance.CurrentLevel;
            Singleton<StoneBlastGameManager>.Instance.PrepareGame(level);
            Singleton<EventLogger>.Instance.LogEvent("replay_game", "result", level.ToString());
        }
    }
}
