// Stands in for the GiftDeviceInfo SDK: reads the device's channel and language from the process environment.
using System;
using System.Globalization;

namespace GiftDeviceInfo
{
    public static class GiftDeviceCommonInfoFetcher
    {
        private static string mChannel;
        private static string mLanguageCode;

        /// <summary>
        /// Fills the info from the environment, then calls back with true.
        /// </summary>
        public static void StartFetch(Action<bool> callback)
        {
            // The distribution channel a build was packed with; none unless UMENG_CHANNEL names one.
            mChannel = Environment.GetEnvironmentVariable("UMENG_CHANNEL") ?? "";
            // The invariant culture names no language.
            CultureInfo culture = CultureInfo.CurrentUICulture;
            mLanguageCode = culture.Name == "" ? "" : culture.TwoLetterISOLanguageName;
            if (callback != null)
            {
                callback(true);
            }
        }

        public static string UmengChannelString()
        {
            if (mChannel == null)
            {
                StartFetch(null);
            }
            return mChannel;
        }

        public static string LocalLanguageCode()
        {
            if (mLanguageCode == null)
            {
                StartFetch(null);
            }
            return mLanguageCode;
        }
    }
}
