/*
 * Builds a page whose binding context is a new PaymentTypesViewModel, applies iOS modal and
 * status-bar settings, and on Android calls AppShell.SetThemeExtras with the same argument at
 * construction, on appearing and on disappearing. The viewModel property and BindingContext refer
 * to one instance.
 */
using BelvoLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentTypeSelectorPage : ContentPage
    {
        public PaymentTypesViewModel viewModel { get; set; }

        public PaymentTypeSelectorPage()
        {
            // Set before InitializeComponent, so this app-wide setting is already in effect when
            // the XAML is loaded.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();

            BindingContext = viewModel = new PaymentTypesViewModel();

            // Tablets get PageSheet and other idioms FormSheet; any exception from these calls is
            // swallowed, so construction still completes.
            try
            {
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetModalPresentationStyle(
              On<Xamarin.Forms.PlatformConfiguration.iOS>(),
              Device.Idiom == TargetIdiom.Tablet ? Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle.PageSheet : Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle.FormSheet
            );

                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetPreferredStatusBarUpdateAnimation(
                On<Xamarin.Forms.PlatformConfiguration.iOS>(),
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIStatusBarAnimation.Slide
                );
            }
            catch { }

            if(DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }
        }

        protected override void OnAppearing()
        {
            // Repeated here and on disappearing so the shell call runs each time the page shows or
            // leaves, not only once.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }
            base.OnDisappearing();
        }
    }
}
