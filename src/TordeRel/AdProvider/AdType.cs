/*
 * The two kinds of ad that ShowFullscreenAd can be asked for.
 */
namespace TordeRel.AdProvider
{
    public enum AdType
    {
        FullscreenAd,
        Promotion,
    }
}
