// Stand-in for Hive's ad networks (Appodeal, Tapdaq): no ad is ever loaded.
using System;

namespace Hive.Ads
{
    public enum AppodealAdType
    {
        Interstitial,
        RewardedVideo
    }

    public class AppodealShowResult
    {
        public bool Watched { get; private set; }
    }

    public static class Appodeal
    {
        public static void Start()
        {
        }

        public static bool IsLoaded(AppodealAdType type)
        {
            return false;
        }

        /// <summary>
        /// Unlike a real ad network, this shows nothing and reports the ad unwatched on a later
        /// frame.
        /// </summary>
        public static void ShowAd(AppodealAdType type, Action<AppodealAdType, AppodealShowResult> callback)
        {
            if (callback != null)
                HiveDispatcher.Post(() => callback(type, new AppodealShowResult()));
        }
    }

    public static class Tapdaq
    {
        public static void Start()
        {
        }

        public static void LoadInterstitial()
        {
        }

        public static void ShowInterstitial()
        {
        }
    }
}
