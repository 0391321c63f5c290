using System.Collections.Generic;
using UnityEngine;

namespace StoneBlast
{
    /// <summary>
    /// Plays the game's sound effects through one AudioSource. Clips come from Resources/Sounds; a
    /// missing clip plays nothing.
    /// </summary>
    public class StoneBlastSoundPlayer : MonoSingleton<StoneBlastSoundPlayer>
    {
        /// <summary>
        /// Stone hits in one continuous burst of fire step up through these, staying on the last.
        /// </summary>
        private static readonly string[] HIT_STONE_SOUNDS = { "hit_stone_1", "hit_stone_2", "hit_stone_3" };
        private static readonly string[] OTHER_SOUNDS = { "hit_obstacle", "fire_thunder", "open_chest" };

        private Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();
        private AudioSource mAudioSource;

        private void Awake()
        {
            mAudioSource = gameObject.AddComponent<AudioSource>();
        }

        /// <summary>
        /// Loads every clip up front so the first play does not wait on loading.
        /// </summary>
        public void PreloadAndroidNativeSound()
        {
            foreach (string sound in HIT_STONE_SOUNDS)
            {
                mLoad(sound);
            }
            foreach (string sound in OTHER_SOUNDS)
            {
                mLoad(sound);
            }
        }

        public static void PlayHitObstacle()
        {
            Instance.mPlay("hit_obstacle");
        }

        public static void PlayFireThunder()
        {
            Instance.mPlay("fire_thunder");
        }

        public static void PlayOpenChest()
        {
            Instance.mPlay("open_chest");
        }

        /// <summary>
        /// continuousFireNumber counts the shots of the current hold from 1.
        /// </summary>
        public static void PlayHitStone(int continuousFireNumber)
        {
            Instance.mPlay(HIT_STONE_SOUNDS[Mathf.Max(1, Mathf.Min(continuousFireNumber, HIT_STONE_SOUNDS.Length)) - 1]);
        }

        private AudioClip mLoad(string sound)
        {
            AudioClip clip;
            if (!mClips.TryGetValue(sound, out clip))
            {
                clip = Resources.Load<AudioClip>("Sounds/" + sound);
                mClips[sound] = clip;
            }
            return clip;
        }

        private void mPlay(string sound)
        {
            AudioClip clip = mLoad(sound);
            if (clip != null)
            {
                mAudioSource.PlayOneShot(clip);
            }
        }
    }
}
