/*
 * Loads obstacle model names and moving patterns from the JSON resource
 * stone_blast_obstacle_patterns and hands them out by index. Each stored pattern is a list of
 * phase strings converted into ObstacleMovingPhase objects. Each phase starts at the previous
 * one's target speed, or zero for the first, so phase order matters. Pattern numbers from
 * k_ReverseRotationCycle up are served as reversed copies of the stored pattern at that number
 * modulo 20. If the resource is missing, both lists stay empty.
 */
namespace StoneBlast
{
    using DG.Tweening;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;
    using LitJson;

    [Serializable]
    public class ObstaclePatternConfig
    {
        public List<List<string>> patterns;
        public List<string> models;
    }

    public class StoneBlastObstaclePatterns : Singleton<StoneBlastObstaclePatterns>
    {
        public const int k_ReverseRotationCycle = 20;
        /// <summary>
        /// The generator hands out pattern numbers 0 to 39, so 20 to 39 reuse stored patterns 0 to
        /// 19 in reverse.
        /// </summary>
        public const int k_TotalPatternCount = 40;

        private List<List<ObstacleMovingPhase>> mMovingPatterns;
        private List<string> mObstacleModels;

        public StoneBlastObstaclePatterns()
        {
            this.mMovingPatterns = new List<List<ObstacleMovingPhase>>();
            this.mObstacleModels= new List<string>();
            this.mLoadPatternConfig();
        }

        /// <summary>
        /// No bounds check; the index must point into the models list.
        /// </summary>
        public string GetModelName(int index)
        {
            return this.mObstacleModels[index];
        }

        public List<ObstacleMovingPhase> GetObstacleRotationPattern(int patternIndex)
        {
            // Example: pattern 27 builds new phases from stored pattern 7, with distance and
            // target speed negated and duration and ease kept.
            if (patternIndex >= k_ReverseRotationCycle)
            {
                int index = patternIndex % k_ReverseRotationCycle;
                List<ObstacleMovingPhase> storedPhases = this.mMovingPatterns[index];
                List<ObstacleMovingPhase> reversedPhases = new List<ObstacleMovingPhase>();
                foreach (ObstacleMovingPhase phase in storedPhases)
                {
                    ObstacleMovingPhase reversedPhase = new ObstacleMovingPhase();
                    reversedPhase.Duration = phase.Duration;
                    reversedPhase.Distance = -phase.Distance;
                    reversedPhase.Ease = phase.Ease;
                    reversedPhase.TargetSpeed = -phase.TargetSpeed;
                    reversedPhases.Add(reversedPhase);
                }
                return reversedPhases;
            }
            // Numbers below 20 return the stored list itself, not a new one.
            return this.mMovingPatterns[patternIndex];
        }

        private void mLoadPatternConfig()
        {
            TextAsset asset = Resources.Load("stone_blast_obstacle_patterns") as TextAsset;
            if (asset != null)
            {
                ObstaclePatternConfig config = JsonMapper.ToObject<ObstaclePatternConfig>(asset.text);
                this.mObstacleModels = config.models;
                this.mParsePatternConfig(config);
            }
        }

        private void mParsePatternConfig(ObstaclePatternConfig config)
        {
            foreach (List<string> phaseStrings in config.patterns)
            {
                List<ObstacleMovingPhase> pattern = new List<ObstacleMovingPhase>();
                ObstacleMovingPhase previousPhase = null;
                foreach (string phaseString in phaseStrings)
                {
                    ObstacleMovingPhase phase = this.mConvertToMovingPhase(phaseString, (previousPhase != null) ? previousPhase.TargetSpeed : 0f);
                    pattern.Add(phase);
                    previousPhase = phase;
                }
                this.mMovingPatterns.Add(pattern);
            }
        }

        private ObstacleMovingPhase mConvertToMovingPhase(string phaseString, float initialSpeed)
        {
            ObstacleMovingPhase phase = new ObstacleMovingPhase();
            string[] fields = phaseString.Split(new char[] { ',' });
            int ease = Convert.ToInt32(fields[0]);
            float targetSpeed = Convert.ToSingle(fields[1], CultureInfo.InvariantCulture);
            int distance = Convert.ToInt32(fields[2]);
            // Fields are ease flag, target speed and whole-number distance, and the distance takes
            // the sign of start plus target speed. For example, start 0 and target 90 with
            // distance 45 give +45 over a duration of 1.
            phase.Distance = Mathf.Sign(initialSpeed + targetSpeed) * distance;
            phase.Duration = this.mDuration(initialSpeed, targetSpeed, distance);
            phase.TargetSpeed = targetSpeed;
            // Only the sign of the ease field matters, so 3 and 1 both select InQuad.
            if (ease > 0)
            {
                phase.Ease = Ease.InQuad;
            }
            else if (ease == 0)
            {
                phase.Ease = Ease.Linear;
            }
            else
            {
                phase.Ease = Ease.OutQuad;
            }
            return phase;
        }

        /// <summary>
        /// Gives the time for a linear change of speed: the average speed is (start + target) / 2,
        /// so time is distance divided by it, taken as positive.
        /// </summary>
        private float mDuration(float initialSpeed, float targetSpeed, float distance)
        {
            return Mathf.Abs((2f * distance) / (initialSpeed + targetSpeed));
        }
    }
}
