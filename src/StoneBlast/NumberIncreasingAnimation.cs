/*
 * Counts a UI Text label toward a target number over about duration seconds. SetTargetNumber only
 * flags the step for recomputing, and Update then moves by that fixed per-frame step until the
 * target is reached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace StoneBlast
{
    public class NumberIncreasingAnimation : MonoBehaviour
    {

        [SerializeField]
        float duration = 0.25f;

        private int targetNumber;
        private int currentNumber;

        private Text targetLabel;

        bool increasingSpeedChanged = false;
        int increaseNumberPerFrame = 0;

        void Awake()
        {
            targetLabel = transform.GetComponent<Text>();
        }

        public void SetCurrentNumber(int number)
        {
            currentNumber = number;
            // Keeps the target from falling below the new current value, so Update does not snap
            // the count back down.
            targetNumber = Mathf.Max(targetNumber, currentNumber);

        }

        public void SetTargetNumber(int number, bool animation = true)
        {
            targetNumber = number;
            if (animation)
            {
                increasingSpeedChanged = true;

            }
            else
            {
                currentNumber = targetNumber;
                if (targetLabel != null)
                    targetLabel.text = currentNumber.ToString();
            }
        }

        private void Update()
        {
            if (currentNumber == targetNumber)
                return;

            // Right after SetTargetNumber the old step is still used (0 the first time), so the
            // count may not move on that frame. A target below the current value is reached at
            // once through Mathf.Min.
            currentNumber = Mathf.Min(currentNumber + increaseNumberPerFrame, targetNumber);

            if (increasingSpeedChanged)
            {
                float remainingNumber = targetNumber - currentNumber;
                // Spreads the gap over duration at 60 frames per second, with a floor of 1. For
                // example, a gap of 100 with duration 0.25 gives 100 / 0.25 / 60 = 6.67, which is
                // truncated to 6 per frame.
                increaseNumberPerFrame = Mathf.Max((int)((remainingNumber / duration) / 60.0f), 1);
                increasingSpeedChanged = false;
            }
            if (targetLabel != null)
                targetLabel.text = currentNumber.ToString();
        }
    }
}
