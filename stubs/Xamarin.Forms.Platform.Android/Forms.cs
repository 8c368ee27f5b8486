// Stand-in for Xamarin.Forms.Platform.Android (not the real library): Forms.Init, which hands the device's main loop to Device.
using System.Linq;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(params object[] args)
        {
            var activity = args?.OfType<FormsAppCompatActivity>().FirstOrDefault();
            Device.PlatformServices = activity != null ? activity.Loop : new MainLoop();
        }
    }
}
