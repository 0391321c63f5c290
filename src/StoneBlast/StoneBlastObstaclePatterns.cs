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
        /// <summary>
        /// A pattern index of 20 or more reuses pattern index%20 but runs in the opposite
        /// direction. This gives 40 usable patterns out of 20 stored ones.
        /// </summary>
        public const int k_ReverseRotationCycle = 20;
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
        /// No bounds check; type must be a valid index into the models list.
        /// </summary>
        public string GetModelName(int index)
        {
            return this.mObstacleModels[index];
        }

        public List<ObstacleMovingPhase> GetObstacleRotaionPattern(int patternIndex)
        {
            // Makes new phase objects with the distance and speed negated, so the stored patterns
            // stay unchanged.
            if (patternIndex >= k_ReverseRotationCycle)
            {
                int index = patternIndex % k_ReverseRotationCycle;
                List<ObstacleMovingPhase> list = this.mMovingPatterns[index];
                List<ObstacleMovingPhase> list2 = new List<ObstacleMovingPhase>();
                foreach (ObstacleMovingPhase phase in list)
                {
                    ObstacleMovingPhase item = new ObstacleMovingPhase();
                    item.Duration = phase.Duration;
                    item.Distance = -phase.Distance;
                    item.Ease = phase.Ease;
                    item.TargetSpeed = -phase.TargetSpeed;
                    list2.Add(item);
                }
                return list2;
            }
            return this.mMovingPatterns[patternIndex];
        }

        private void mLoadPatternConfig()
        {
            TextAsset asset = Resources.Load("stone_blast_obstacle_patterns") as TextAsset;
            // If the asset is missing, both lists stay empty and any later lookup will throw.
            if (asset != null)
            {
                ObstaclePatternConfig config = JsonMapper.ToObject<ObstaclePatternConfig>(asset.text);
                this.mObstacleModels = config.models;
                this.mParsePatternConfig(config);
            }
        }

        private void mParsePatternConfig(ObstaclePatternConfig config)
        {
            foreach (List<string> list in config.patterns)
            {
                List<ObstacleMovingPhase> item = new List<ObstacleMovingPhase>();
                // Each phase starts at the previous phase's target speed. The first phase starts
                // from 0.
                ObstacleMovingPhase phase = null;
                foreach (string str in list)
                {
                    ObstacleMovingPhase phase2 = this.mConvertToMovingPhase(str, (phase != null) ? phase.TargetSpeed : 0f);
                    item.Add(phase2);
                    phase = phase2;
                }
                this.mMovingPatterns.Add(item);
            }
        }

        /// <summary>
        /// The phase string is "ease,targetSpeed,distance". A positive ease means InQuad, zero
        /// means Linear and a negative one means OutQuad.
        /// </summary>
        private ObstacleMovingPhase mConvertToMovingPhase(string phaseString, float initialSpeed)
        {
            ObstacleMovingPhase phase = new ObstacleMovingPhase();
            string[] strArray = phaseString.Split(new char[] { ',' });
            int num = Convert.ToInt32(strArray[0]);
            float num2 = Convert.ToSingle(strArray[1], CultureInfo.InvariantCulture);
            int num3 = Convert.ToInt32(strArray[2]);
            // The direction follows the sign of the combined start and target speed. When that sum
            // is exactly 0, Mathf.Sign returns +1.
            phase.Distance = Mathf.Sign(initialSpeed + num2) * num3;
            phase.Duration = this.mDuration(initialSpeed, num2, num3);
            phase.TargetSpeed = num2;
            if (num > 0)
            {
                phase.Ease = Ease.InQuad;
            }
            else if (num == 0)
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
        /// Time for a uniform speed change: t = 2d/(v0+v1). For example d=180, v0=0, v1=90 gives 4.
        /// If v0+v1 is 0, the result is infinity.
        /// </summary>
        private float mDuration(float initialSpeed, float targetSpeed, float distance)
        {
            return Mathf.Abs((float) ((2f * distance) / (initialSpeed + targetSpeed)));
        }
    }
}
