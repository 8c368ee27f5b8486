// Stand-in for Plugin.Badge (not the real library): the app only imports Plugin.Badge and Plugin.Badge.Abstractions.
namespace Plugin.Badge
{
    public static class CrossBadgeStandIn
    {
    }
}

namespace Plugin.Badge.Abstractions
{
    public static class TabBadgeStandIn
    {
    }
}
