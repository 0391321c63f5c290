using System;
using UnityEngine;

namespace StoneBlast
{
    /// <summary>
    /// The laser bar, from 0 to 1. thunderIncreaseRate is the fill per second of firing, and each
    /// shot counts as one fireInterval of it: with the builder's values, 30 shots fill the bar.
    /// When no shot has come for thunderHoldingTime seconds the bar drains by thunderDecreaseRate
    /// per second. A full bar stays full until Clear, which runs when the laser fires.
    /// </summary>
    public class StoneBlastEnergyState : MonoBehaviour
    {
        public StoneBlastLevelPlayData GamePlayData;

        private Action<float> mEnergyUpdateCallback;
        private float mCurrentEnergy;
        /// <summary>
        /// Seconds without a touch since the last shot.
        /// </summary>
        private float mIdleTime;

        public float CurrentEnergy
        {
            get
            {
                return mCurrentEnergy;
            }
        }

        public void SetEnergyUpdateCallback(Action<float> callback)
        {
            mEnergyUpdateCallback = callback;
        }

        public void Clear()
        {
            mIdleTime = 0;
            mSetEnergy(0);
        }

        public void StartFiring()
        {
            mIdleTime = 0;
            mSetEnergy(mCurrentEnergy + GamePlayData.thunderIncreaseRate * GamePlayData.fireInterval);
        }

        /// <summary>
        /// Called every frame without a touch.
        /// </summary>
        public void EndFiring()
        {
            mIdleTime += Time.deltaTime;
            if (mCurrentEnergy < 1 && mIdleTime > GamePlayData.thunderHoldingTime)
            {
                mSetEnergy(mCurrentEnergy - GamePlayData.thunderDecreaseRate * Time.deltaTime);
            }
        }

        private void mSetEnergy(float energy)
        {
            energy = Mathf.Clamp01(energy);
            if (energy != mCurrentEnergy)
            {
                mCurrentEnergy = energy;
                if (mEnergyUpdateCallback != null)
                {
                    mEnergyUpdateCallback(energy);
                }
            }
        }
    }
}
