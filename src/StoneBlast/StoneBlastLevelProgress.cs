/*
 * Draws a level's stage markers and progress slider from the StoneBlastGameManager singleton.
 * InitLevelProgressPoints lays out one marker per stone arrangement when play starts.
 * ChangeProgressPoints highlights the marker after the current stage as stages advance.
 * UpdateProgress subscribes the slider to the manager's stage-progress event. The marker container
 * must hold at least arrangement count + 2 children.
 */
using System;
using DG.Tweening;
using StoneBlast;
using UnityEngine;
using UnityEngine.UI;

namespace StoneBlast
{
    public class StoneBlastLevelProgress : MonoBehaviour
    {
        [SerializeField]     GameObject currentStagePoins;
        [SerializeField]     Text currentLevelLabel;
        [SerializeField]     Text nextLevelLabel;
        [SerializeField]     Sprite otherStageIcon;
        [SerializeField]     Sprite currentStageIcon;
        [SerializeField]     Image progressBarFillColor;

        public void InitLevelProgressPoints()
        {
            progressBarFillColor.color = currentLevelLabel.color;
            int arrangementNumber = Singleton<StoneBlastGameManager>.Instance.CurrentLevelBuildData.StoneArrangements.Count;
            // The arrangement count must be nonzero because the spacing divides by it, and the
            // division is integer: 5 arrangements give (350 - 70) / 5 = 56.
            currentStagePoins.GetComponent<GridLayoutGroup>().spacing = new Vector2((350 - arrangementNumber * 14) / arrangementNumber, 0);
            print("关卡总数=" + arrangementNumber);
            // The loop rewrites the same children on every pass. The final state is: child 0 in
            // the current-level color; children 1 to count - 1 reset with otherStageIcon; child
            // count with currentStageIcon in the next-level color; child count + 1 hidden.
            for (int i = 0; i < arrangementNumber + 1; i++)
            {
                currentStagePoins.transform.GetChild(0).GetComponent<Image>().color = currentLevelLabel.color;
                currentStagePoins.transform.GetChild(i).GetComponent<Image>().color = new Color(255, 255, 255);
                currentStagePoins.transform.GetChild(i).gameObject.SetActive(true);
                currentStagePoins.transform.GetChild(arrangementNumber + 1).gameObject.SetActive(false);
                currentStagePoins.transform.GetChild(i + 1).GetComponent<Image>().sprite = otherStageIcon;
                currentStagePoins.transform.GetChild(arrangementNumber).GetComponent<Image>().sprite = currentStageIcon;
                currentStagePoins.transform.GetChild(arrangementNumber).GetComponent<Image>().color = nextLevelLabel.color;
            }
        }

        /// <summary>
        /// Marks child CurrentStage + 1 as reached. On the last stage (for example 5 arrangements
        /// and CurrentStage 4), that child is the final marker and takes the next-level color
        /// instead.
        /// </summary>
        public void ChangeProgressPoints()
        {
            print("当前的平台数=" + (Singleton<StoneBlastGameManager>.Instance.CurrentStage + 1));
            currentStagePoins.transform.GetChild((Singleton<StoneBlastGameManager>.Instance.CurrentStage + 1)).GetComponent<Image>().sprite = currentStageIcon;
            currentStagePoins.transform.GetChild((Singleton<StoneBlastGameManager>.Instance.CurrentStage + 1)).GetComponent<Image>().color = currentLevelLabel.color;
            if (Singleton<StoneBlastGameManager>.Instance.CurrentStage + 1 == Singleton<StoneBlastGameManager>.Instance.CurrentLevelBuildData.StoneArrangements.Count)
            {
                currentStagePoins.transform.GetChild((Singleton<StoneBlastGameManager>.Instance.CurrentLevelBuildData.StoneArrangements.Count)).GetComponent<Image>().color = nextLevelLabel.color;
            }
        }

        public void UpdateProgress()
        {
            // Each call adds another handler. The slider value is (CurrentStage + progress) /
            // count, so stage 2 at 0.5 of 5 arrangements gives 0.5. A Slider must sit on this
            // object.
            Singleton<StoneBlastGameManager>.Instance.StageProgressUpdate += currentStageProgress =>
            {
                //根据当前的关卡数量和当前的状态 更新进度slider
                int arrangementNumber = Singleton<StoneBlastGameManager>.Instance.CurrentLevelBuildData.StoneArrangements.Count;
                int currentArrangementNumber = Singleton<StoneBlastGameManager>.Instance.CurrentStage;
                var nextProgress = (float)(currentArrangementNumber + currentStageProgress) / (float)arrangementNumber;
                transform.GetComponent<Slider>().value = nextProgress;
            };
        }
    }
}
