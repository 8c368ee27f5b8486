/*
 * Builds the page's XAML UI, turns off iOS accessibility scaling of named font sizes for the whole
 * app, asks for a sliding iOS status bar animation, and binds the page to a new view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelvoLix.ViewModels;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public MenuPageViewModel viewModel { get; set; }

        public MenuPage()
        {
            // Needs Application.Current to be set before this page is built.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();
            // Any exception here is swallowed, so construction carries on.
            try { Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetPreferredStatusBarUpdateAnimation(On<Xamarin.Forms.PlatformConfiguration.iOS>(), Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIStatusBarAnimation.Slide); } catch { }
            // The viewModel property and BindingContext hold the same instance.
            BindingContext = viewModel = new MenuPageViewModel();
        }
    }
}
