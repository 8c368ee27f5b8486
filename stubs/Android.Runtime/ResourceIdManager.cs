// Stand-in for Xamarin.Android's Android.Runtime (not the real library): ResourceIdManager, a no-op without Android resources.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
