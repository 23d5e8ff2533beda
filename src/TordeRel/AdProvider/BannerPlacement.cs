/*
 * Six screen positions for a banner, named by edge and side.
 */
namespace TordeRel.AdProvider
{
    public enum BannerPlacement
    {
        BottomCenter,
        BottomLeft,
        BottomRight,
        TopCenter,
        TopLeft,
        TopRight,
    }
}
