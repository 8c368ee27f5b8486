// Stand-in for FFImageLoading (not the real library): the app only imports FFImageLoading.Forms and FFImageLoading.Svg.Forms.
namespace FFImageLoading.Forms
{
    public static class CachedImageStandIn
    {
    }
}

namespace FFImageLoading.Svg.Forms
{
    public static class SvgCachedImageStandIn
    {
    }
}
