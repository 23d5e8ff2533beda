/*
 * The calls the game makes on an ad provider; the example calls Init, polls HasCachedRewardedVideo
 * until true, then calls ShowFullscreenAd.
 */
namespace TordeRel.AdProvider
{
    /// <summary>
    /// An ad provider as the game sees it.
    /// </summary>
    public interface IAdProviderImplementation
    {
        void Init();
        void DeInit();
        AdProviderImplementationFeatures GetSupportedFeatures();
        void ShowFullscreenAd(AdLocation location, AdType type);
        void ShowRewardedVideo(AdLocation location);
        /// <summary>
        /// This default applies only to calls made through the interface type; a direct call on the
        /// class uses that class's own default.
        /// </summary>
        void CacheAllFullscreenAds(bool cachePromosOnly = false);
        void CacheFullscreenAd(AdLocation location);
        bool HasCachedFullscreenAd(AdLocation location);
        void CacheRewardedVideo(AdLocation location);
        bool HasCachedRewardedVideo(AdLocation location);
    }
}
