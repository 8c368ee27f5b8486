/*
 * Android activity that initialises Xamarin.Forms and registers the Android loading-page, spin and
 * update services with DependencyService before it loads the shared App.
 */
using BelvoLix.Droid.Services;
using BelvoLix.Services;
using Xamarin.Forms;

namespace BelvoLix.Droid
{
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(object savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // These registrations come before LoadApplication, so the services can already be
            // resolved while App is being constructed.
            DependencyService.Register<ILodingPageService, LoadingPageService>();
            DependencyService.Register<ISpinService, SpinService>();
            DependencyService.Register<IUpdateService, UpdateService>();
            LoadApplication(new App());
        }
    }
}
