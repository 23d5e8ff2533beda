// Stand-in for Prime31's Chartboost plugin and the Chartboost network behind it: per-location caches of interstitials, rewarded videos and More Apps pages, served from an inventory that the host's part sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class Chartboost
    {
        private const string noAdFound = "NO_AD_FOUND";

        /// <summary>
        /// The host's part: the locations that have an interstitial or a More Apps page, and the
        /// locations that have a rewarded video with the credits it gives.
        /// </summary>
        public static readonly HashSet<string> interstitialInventory = new HashSet<string>();
        public static readonly HashSet<string> moreAppsInventory = new HashSet<string>();
        public static readonly Dictionary<string, int> rewardedVideoInventory = new Dictionary<string, int>();

        private static readonly HashSet<string> cachedInterstitials = new HashSet<string>();
        private static readonly Dictionary<string, int> cachedRewardedVideos = new Dictionary<string, int>();
        private static string openMoreAppsLocation;

        public static string appId { get; private set; }
        public static string appSignature { get; private set; }

        public static event Action<string> didCacheInterstitialEvent;
        public static event Action<string, string> didFailToCacheInterstitialEvent;
        public static event Action<string, string> didFinishInterstitialEvent;
        public static event Action<string> didCacheMoreAppsEvent;
        public static event Action<string, string> didFailToCacheMoreAppsEvent;
        public static event Action<string, string> didFinishMoreAppsEvent;
        public static event Action<string, string> didFailToLoadRewardedVideoEvent;
        public static event Action<int> didCompleteRewardedVideoEvent;

        /// <summary>
        /// Takes the app of the platform that runs: the first pair on Android, the second on iOS.
        /// The last setting is accepted and ignored.
        /// </summary>
        public static void init(string androidAppId, string androidAppSignature, string iosAppId, string iosAppSignature, bool ignored)
        {
            bool ios = Application.platform == RuntimePlatform.IPhonePlayer;
            appId = ios ? iosAppId : androidAppId;
            appSignature = ios ? iosAppSignature : androidAppSignature;
        }

        public static void cacheInterstitial(string location)
        {
            EngineLoop.Post(() =>
            {
                if (!interstitialInventory.Contains(location))
                {
                    didFailToCacheInterstitialEvent?.Invoke(location, noAdFound);
                    return;
                }
                cachedInterstitials.Add(location);
                didCacheInterstitialEvent?.Invoke(location);
            });
        }

        public static bool hasCachedInterstitial(string location)
        {
            return cachedInterstitials.Contains(location);
        }

        /// <summary>
        /// Shows the cached interstitial, or one loaded now; the user closes it at once.
        /// </summary>
        public static void showInterstitial(string location)
        {
            EngineLoop.Post(() =>
            {
                if (!cachedInterstitials.Remove(location) && !interstitialInventory.Contains(location))
                {
                    didFailToCacheInterstitialEvent?.Invoke(location, noAdFound);
                    return;
                }
                didFinishInterstitialEvent?.Invoke(location, "close");
            });
        }

        public static void cacheRewardedVideo(string location)
        {
            EngineLoop.Post(() =>
            {
                int credits;
                if (!rewardedVideoInventory.TryGetValue(location, out credits))
                {
                    didFailToLoadRewardedVideoEvent?.Invoke(location, noAdFound);
                    return;
                }
                cachedRewardedVideos[location] = credits;
            });
        }

        public static bool hasCachedRewardedVideo(string location)
        {
            return cachedRewardedVideos.ContainsKey(location);
        }

        /// <summary>
        /// Plays the cached video, or one loaded now, to its end, and rewards its credits.
        /// </summary>
        public static void showRewardedVideo(string location)
        {
            EngineLoop.Post(() =>
            {
                int credits;
                if (!cachedRewardedVideos.Remove(location, out credits) && !rewardedVideoInventory.TryGetValue(location, out credits))
                {
                    didFailToLoadRewardedVideoEvent?.Invoke(location, noAdFound);
                    return;
                }
                didCompleteRewardedVideoEvent?.Invoke(credits);
            });
        }

        public static void cacheMoreApps(string location)
        {
            EngineLoop.Post(() => LoadMoreApps(location));
        }

        /// <summary>
        /// Loads the page and opens it; it stays open until the user closes it.
        /// </summary>
        public static void showMoreApps(string location)
        {
            EngineLoop.Post(() =>
            {
                if (LoadMoreApps(location))
                    openMoreAppsLocation = location;
            });
        }

        private static bool LoadMoreApps(string location)
        {
            if (!moreAppsInventory.Contains(location))
            {
                didFailToCacheMoreAppsEvent?.Invoke(location, noAdFound);
                return false;
            }
            didCacheMoreAppsEvent?.Invoke(location);
            return true;
        }

        /// <summary>
        /// The host's part: the user closes the open More Apps page.
        /// </summary>
        public static void closeMoreApps()
        {
            string location = openMoreAppsLocation;
            if (location == null)
                return;
            openMoreAppsLocation = null;
            EngineLoop.Post(() => didFinishMoreAppsEvent?.Invoke(location, "close"));
        }
    }
}
