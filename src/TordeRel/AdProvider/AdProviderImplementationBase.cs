using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TordeRel.AdProvider
{
    /// <summary>
    /// Ad provider implementation base which enables caching on init and handles location caching and timing issues
    /// </summary>
    public abstract class AdProviderImplementationBase : MonoBehaviour, IAdProviderImplementation
    {
        /// <summary>
        /// Settings for an ad location
        /// </summary>
        [Serializable]
        public class LocationSettings
        {
            /// <summary>
            /// Measured in Time.realtimeSinceStartup seconds. A value of 0 counts as never shown,
            /// so no time cap applies.
            /// </summary>
            public float lastTimeAdDisplayed { get; internal set; }
            public float lastTimeRewardedVideoDisplayed { get; internal set; }
            public bool supportRewardedVideos;
            public string internalLocationID;
            /// <summary>
            /// Given in minutes and compared against seconds divided by 60. A value of 0 or less
            /// turns the cap off.
            /// </summary>
            public float minimumMinutesBetweenAdDisplay;
            /// <summary>
            /// Given in minutes. A value of 0 or less turns the rewarded-video cap off.
            /// </summary>
            public float minimumMinutesBetweenRewardedVideos;
            /// <summary>
            /// When false, this location is skipped by CacheAllFullscreenAds.
            /// CacheFullscreenAd(AdLocation) does not check this flag.
            /// </summary>
            public bool cache = true;
            public bool supportFullscreen = true;
            public bool supportPromotion = true;
        }

        /// <summary>
        /// Pre-Cache More Apps on Init
        /// </summary>
        public bool cacheMoreAppsOnInit;
        /// <summary>
        /// Cache all fullscreens ad on init
        /// </summary>
        public bool cacheAllLocationsOnInit;
        /// <summary>
        /// Pre-Cache banner on init.
        /// </summary>
        public bool cacheBannerOnInit;

        /// <summary>
        /// Location1 settings: Default
        /// </summary>
        public LocationSettings location_Default;
        /// <summary>
        /// Location2 settings: GameStart
        /// </summary>
        public LocationSettings location_GameStart;
        /// <summary>
        /// Location3 settings: LevelStart
        /// </summary>
        public LocationSettings location_LevelStart;
        /// <summary>
        /// Location4 settings: LevelFinished
        /// </summary>
        public LocationSettings location_LevelFinished;
        /// <summary>
        /// Location5 settings: Custom1
        /// </summary>
        public LocationSettings location_Custom1;
        /// <summary>
        /// Location6 settings: Custom2
        /// </summary>
        public LocationSettings location_Custom2;

        /// <summary>
        /// Components implement this to cache an ad, ignoring all timing issues or if the ad is already cached
        /// </summary>
        /// <param name="internalLocationID">The Internal location identifier.</param>
        protected abstract void _CacheFullscreenAd(string internalLocationID);

        /// <summary>
        /// Components implement this to show an ad, ignoring all timing issues
        /// </summary>
        /// <param name="internalLocationID">The Internal location identifier.</param>
        protected abstract void _ShowFullscreenAd(string internalLocationID);

        /// <summary>
        /// Components implement this to check if the ad is already cached, ignoring all timing issues
        /// </summary>
        /// <param name="internalLocationID">The Internal location identifier.</param>
        protected abstract bool _HasCachedFullscreenAd(string internalLocationID);
        #region IAdProviderImplementation implementation
        /// <summary>
        /// Init this instance.
        /// </summary>
        public abstract void Init();
        /// <summary>
        /// Deinit this instance.
        /// </summary>
        public abstract void DeInit();
        /// <summary>
        /// Gets the supported features.
        /// </summary>
        /// <returns>The supported features.</returns>
        public abstract AdProviderImplementationFeatures GetSupportedFeatures();
        #endregion

        /// <summary>
        /// Returns the internalLocationID of the location settings
        /// </summary>
        /// <returns>The identifier.</returns>
        /// <param name="location">Location.</param>
        public string GetInternalLocationID(AdLocation location)
        {
            // Returns null when the location has no settings.
            LocationSettings l = GetLocationSettings(location);
            return l==null ? null : l.internalLocationID;
        }
        /// <summary>
        /// Returns the location settings for the given location
        /// </summary>
        /// <returns>The location settings.</returns>
        /// <param name="location">Location.</param>
        public LocationSettings GetLocationSettings(AdLocation location)
        {
            // Any location value not listed returns null, and callers treat that as "no ad here".
            switch (location)
            {
                case AdLocation.Default:
                    return location_Default;
                case AdLocation.GameStart:
                    return location_GameStart;
                case AdLocation.LevelStart:
                    return location_LevelStart;
                case AdLocation.LevelFinished:
                    return location_LevelFinished;
                case AdLocation.Custom1:
                    return location_Custom1;
                case AdLocation.Custom2:
                    return location_Custom2;
                default:
                    return null;
            }
        }



        // all cached internalLocationIDs
        HashSet<string> locationsCached = new HashSet<string>();
        /// <summary>
        /// These sets are never cleared, so each internal ID is requested at most once through the
        /// bulk path. Locations that share an ID cause only one request.
        /// </summary>
        HashSet<string> rewardedVideoslocationsCached = new HashSet<string>();

        /// <summary>
        /// Deriving Components should call this at the end of their init method to enable caching if configured.
        /// </summary>
        protected void InitBase()
        {
            // Clears any stale location, so a later not-available event does not report a location
            // from before Init.
            _lastFullScreenAdLocation = null;

            if (cacheMoreAppsOnInit)
            {
                CacheMoreApps();
            }
            if (cacheAllLocationsOnInit)
            {
                CacheAllFullscreenAds();
            }
        }


        #region caching
        protected AdProviderImplementationBase() { }

        /// <summary>
        /// l must not be null, because it is dereferenced without a check. The early returns below
        /// also skip rewarded-video caching for that location.
        /// </summary>
        void _CacheFullScreenAd(LocationSettings l, bool cachePromosOnly)
        {
            if (!string.IsNullOrEmpty(l.internalLocationID) && l.cache)
            {
                if (cachePromosOnly && !l.supportPromotion)
                    return;

                if (!l.supportFullscreen && !l.supportPromotion)
                    return;

                if (!locationsCached.Contains(l.internalLocationID))
                {
                    locationsCached.Add(l.internalLocationID);
                    _CacheFullscreenAd(l.internalLocationID);
                }
            }

            _CacheRewardedVideos(l);
        }

        void _CacheRewardedVideos(LocationSettings l)
        {
            if (!string.IsNullOrEmpty(l.internalLocationID) && l.cache)
            {
                if (!l.supportRewardedVideos)
                    return;

                if (!l.supportFullscreen && !l.supportPromotion)
                    return;

                if (!rewardedVideoslocationsCached.Contains(l.internalLocationID))
                {
                    rewardedVideoslocationsCached.Add(l.internalLocationID);
                    _CacheRewardedVideo(l.internalLocationID);
                }
            }
        }
        #endregion

        #region last fullscreen ad location
        /// <summary>
        /// Fallback for a failed rewarded video. Only a location recorded by a rewarded-video show
        /// is handled; otherwise this returns without doing anything.
        /// </summary>
        protected void _NotifyLastRewardedVideoNotAvailable(string internalLocationID)
        {
            // was rewardedvideo?
            if (!_LastRewardedVideoLocation.HasValue)
                return;

            LocationSettings l = GetLocationSettings(_LastRewardedVideoLocation.Value);
            if (l == null)
                return;

            // Set before _ShowFullscreenAd. If the interstitial is not available either, the
            // not-available event can still name this location.
            _lastFullScreenAdLocation = _LastRewardedVideoLocation;
            _LastRewardedVideoLocation = null;

            if (l.supportFullscreen)
            {
                // show interstitial as fallback
                Debug.Log("AdProvider: Rewarded Video not available - trying interstitial instead");
                _ShowFullscreenAd(l.internalLocationID);
            }
            else
                _NotifyLastFullScreenAdNotAvailable();
        }

        protected void _NotifyFullScreenAdCached(string internalLocationID)
        {
            
        }

        /// <summary>
        /// Fires only when a listener exists and a fullscreen location was recorded. Otherwise it
        /// just logs an error.
        /// </summary>
        protected void _NotifyLastFullScreenAdNotAvailable()
        {
            if (AdProvider._OnInterstitialNotAvailableEvent != null && _lastFullScreenAdLocation!=null)
                AdProvider._OnInterstitialNotAvailableEvent(this, _lastFullScreenAdLocation.Value);
            else
                Debug.LogError("Can't call _OnInterstitialAvailableEvent");
        }


        /// <summary>
        /// After a show call, at most one of these is set. That tells a not-available callback
        /// which kind of ad it belongs to.
        /// </summary>
        AdLocation? _lastFullScreenAdLocation;
        AdLocation? _LastRewardedVideoLocation;
        #endregion


        #region RewardedVideo
        /// <summary>
        /// return whether this location has any cached rewarded videos
        /// </summary>
        protected virtual bool _HasCachedRewardedVideo(string internalLocationID)
        {
            // Without an override, no rewarded video is ever cached.
            return false;
        }
        /// <summary>
        /// Components implement this to show a rewardedvideo, ignoring all timing issues
        /// </summary>
        /// <param name="internalLocationID">The Internal location identifier.</param>
        protected virtual void _ShowRewardedVideo(string internalLocationID)
        {
        }

        /// <summary>
        /// places a rewarded video in the cache, if it's available, otherwise nothing happens
        /// </summary>
        protected virtual void _CacheRewardedVideo(string internalLocationID)
        {
        }

        #endregion

        #region Additional Features
        public virtual void CacheBanner(BannerPlacement placement)
        {
        }

        public virtual void ShowBanner()
        {
        }

        public virtual void HideBanner()
        {
        }

        public virtual void RefreshBanner()
        {
        }

        public virtual void ShowOfferwall()
        {
        }

        public virtual void FirePendingOfferwallEvents()
        {
        }

        public virtual bool IsOfferwallAvailable()
        {
            return false;
        }

        public virtual void ShowMoreApps()
        {
        }

        public virtual void CacheMoreApps()
        {
        }

        public virtual bool HasCachedMoreApps()
        {
            return false;
        }

        public virtual void ReportIAPState(AdProvider.InAppPurchase iap, AdProvider.InAppPurchaseState state)
        {
        }

        #endregion

        /// <summary>
        /// Returns whether the fullscreen ad will be displayed at the specific location by this ad provider.
        /// </summary>
        /// <returns><c>true</c> if this instance will show full screen ad now the specified location type; otherwise, <c>false</c>.</returns>
        /// <param name="location">Location.</param>
        /// <param name="type">Type.</param>
        public bool WillShowFullScreenAdNow(AdLocation location, AdType type)
        {
            // Example with a 2 minute cap and last display at 100 s. At 200 s, 100 is not more
            // than 120, so the ad is skipped; at 221 s it passes. FullscreenAd is allowed if
            // either fullscreen or rewarded video is supported.
            LocationSettings l = GetLocationSettings(location);
            if (l != null && !string.IsNullOrEmpty(l.internalLocationID))
            {
                if (!l.supportFullscreen && !l.supportRewardedVideos && type==AdType.FullscreenAd)
                    return false;
                if (!l.supportPromotion && type==AdType.Promotion)
                    return false;

                if (l.minimumMinutesBetweenAdDisplay <= 0 || l.lastTimeAdDisplayed==0)
                    return true;

                if (Time.realtimeSinceStartup - l.lastTimeAdDisplayed > l.minimumMinutesBetweenAdDisplay * 60)
                    return true;
                else
                    Debug.Log("Skipping Ad because of time cap: " + location + " CurrentT:" + Time.realtimeSinceStartup + " LastDisplayedT:" + l.lastTimeAdDisplayed);
            }

            return false;
        }

        #region IAdProviderImplementation implementation

        /// <summary>
        /// Shows a fullscreen ad at the given location when <c>WillShowFullScreenAdNow</c> returns true
        /// </summary>
        /// <param name="location">Location.</param>
        /// <param name="type">Type.</param>
        public void ShowFullscreenAd(AdLocation location, AdType type)
        {
            if (!WillShowFullScreenAdNow(location, type))
                return;

            LocationSettings l = GetLocationSettings(location);
            if (l == null)
                return;


            // The timestamp is taken before the provider is asked. The cap counts from the
            // attempt, even if no ad turns out to be available.
            l.lastTimeAdDisplayed = Time.realtimeSinceStartup;

            // check if we do rewarded video?
            bool doRV = l.supportRewardedVideos;

            // Example with a 5 minute minimum, last rewarded video at 60 s, now 240 s. (240-60)/60
            // = 3, which is below 5, so an interstitial is shown instead.
            if (doRV && l.minimumMinutesBetweenRewardedVideos>0 && l.lastTimeRewardedVideoDisplayed>0)
            {
                float timeSinceLastRV = (l.lastTimeAdDisplayed - l.lastTimeRewardedVideoDisplayed) / 60.0f;
                if (timeSinceLastRV < l.minimumMinutesBetweenRewardedVideos)
                {
                    Debug.Log("AdProvider: Skip Rewarded Video because of time limit");
                    doRV = false;
                }
            }

            if (doRV)
            {
                // next not available call is from RV
                _lastFullScreenAdLocation = null;

                _LastRewardedVideoLocation = location;
                l.lastTimeRewardedVideoDisplayed = l.lastTimeAdDisplayed;

                _ShowRewardedVideo(l.internalLocationID);
            }
            else
            {
                _LastRewardedVideoLocation = null;

                // next not available call is from FS
                _lastFullScreenAdLocation = location;

                _ShowFullscreenAd(l.internalLocationID);
            }

        }
        /// <summary>
        /// Shows a rewarded video at the given location when <c>WillShowFullScreenAdNow</c> returns true
        /// </summary>
        /// <param name="location">Location.</param>
        public void ShowRewardedVideo(AdLocation location)
        {
            // The cap check uses FullscreenAd, so a rewarded video shares the location's display
            // cap with interstitials.
            if (!WillShowFullScreenAdNow(location, AdType.FullscreenAd))
                return;

            LocationSettings l = GetLocationSettings(location);
            if (l == null)
                return;


            // Both times are stamped before supportRewardedVideos is checked. A location without
            // rewarded video still starts its caps and shows nothing.
            l.lastTimeAdDisplayed = Time.realtimeSinceStartup;
            l.lastTimeRewardedVideoDisplayed = l.lastTimeAdDisplayed;

            if (l.supportRewardedVideos)
            {
                // no not available call is from FS
                _lastFullScreenAdLocation = null;
                _LastRewardedVideoLocation = location;
                _ShowRewardedVideo(l.internalLocationID);
            }
        }


        /// <summary>
        /// Caches all fullscreen ads for all locations
        /// </summary>
        /// <param name="cachePromosOnly">If set to <c>true</c> cache promos only.</param>
        public void CacheAllFullscreenAds(bool cachePromosOnly = false)
        {
            // Locations are processed in a fixed order. With shared IDs, only the first location
            // whose settings allow caching sends the request.
            _CacheFullScreenAd(location_Default, cachePromosOnly);
            _CacheFullScreenAd(location_GameStart, cachePromosOnly);
            _CacheFullScreenAd(location_LevelStart, cachePromosOnly);
            _CacheFullScreenAd(location_LevelFinished, cachePromosOnly);
            _CacheFullScreenAd(location_Custom1, cachePromosOnly);
            _CacheFullScreenAd(location_Custom2, cachePromosOnly);
        }

        /// <summary>
        /// Caches the fullscreen ad for the given location
        /// </summary>
        /// <param name="location">Location.</param>
        public void CacheFullscreenAd(AdLocation location)
        {
            // Goes straight to the provider, bypassing the cached-ID set and the cache flag.
            string id = GetInternalLocationID(location);
            if (!string.IsNullOrEmpty(id))
                _CacheFullscreenAd(id);
        }

        /// <summary>
        /// Checks if an fullscreen ad is cached for the given location
        /// </summary>
        /// <returns><c>true</c>, if cached fullscreen ad was hased, <c>false</c> otherwise.</returns>
        /// <param name="location">Location.</param>
        public bool HasCachedFullscreenAd(AdLocation location)
        {
            string id = GetInternalLocationID(location);
            return !string.IsNullOrEmpty(id) && _HasCachedFullscreenAd(id);
        }

        /// <summary>
        /// Caches the rewarded video for the given location
        /// </summary>
        /// <param name="location">Location.</param>
        public virtual void CacheRewardedVideo(AdLocation location)
        {
            string id = GetInternalLocationID(location);
            if (!string.IsNullOrEmpty(id))
                _CacheRewardedVideo(id);
        }

        /// <summary>
        /// Checks if a rewarded video is available at the given location
        /// </summary>
        /// <returns><c>true</c>, if rewarded video available, <c>false</c> otherwise.</returns>
        /// <param name="location">Location.</param>
        public virtual bool HasCachedRewardedVideo(AdLocation location)
        {
            string id = GetInternalLocationID(location);
            return !string.IsNullOrEmpty(id) && _HasCachedRewardedVideo(id);
        }

        #endregion
    }
}
