/*
 * Capability flags returned by GetSupportedFeatures; each defaults to false, so implementations
 * set only what they support.
 */
namespace TordeRel.AdProvider
{
    public class AdProviderImplementationFeatures
    {
        public bool supportsFullscreenAds;
        public bool supportsMoreApps;
        public bool supportsBanners;
        public bool supportsOfferwall;
        public bool supportsRewardedVideos;
        public bool supportsReportIAPState;
        public bool supportsVirtualGoodPromotion;
    }
}
