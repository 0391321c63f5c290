// Stands in for the TapticPlugin haptics SDK: records and logs each impact instead of vibrating.
using UnityEngine;

namespace TapticPlugin
{
    public enum ImpactFeedback
    {
        Light,
        Midium
    }

    public static class TapticManager
    {
        /// <summary>
        /// The most recent impact; null until the first one.
        /// </summary>
        public static ImpactFeedback? LastImpact = null;

        public static void Impact(ImpactFeedback feedback)
        {
            LastImpact = feedback;
            Debug.Log("TapticManager impact " + feedback);
        }
    }
}
