// Stand-in for Xamarin.CommunityToolkit (not the real library): the app only imports Xamarin.CommunityToolkit.Extensions and .Helpers.
namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensionsStandIn
    {
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class LocalizationResourceManagerStandIn
    {
    }
}
