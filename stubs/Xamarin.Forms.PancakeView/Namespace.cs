// Stand-in for Xamarin.Forms.PancakeView (not the real library): the app only imports the namespace (its PancakeView is BelvoLix.Renderers.PancakeView).
namespace Xamarin.Forms.PancakeView
{
    public static class PancakeViewStandIn
    {
    }
}
