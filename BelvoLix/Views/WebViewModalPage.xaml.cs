/*
 * A modal page that shows a title, a subtitle and a web page loaded from a URL. On iOS, each
 * constructor sets the modal presentation style and the status-bar animation. On Android, the
 * constructors, OnAppearing and OnDisappearing all call AppShell.SetThemeExtras with an empty
 * string. Only the three-argument constructor fills the labels, loads the page and wires the close
 * button, which pops the modal through Shell navigation.
 */
using System;
using System.Net.Http;
using System.Runtime.Versioning;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewModalPage : ContentPage
    {
        // [WebViewModalPage Constructor].-

        public WebViewModalPage()
        {
            // This is set on the whole application, not just this page, and before the XAML is
            // loaded.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);

            InitializeComponent();

            // The empty catch swallows any exception from the iOS-specific calls, so construction
            // goes on regardless.
            try
            {
                // Tablets get PageSheet and every other idiom gets FormSheet.
                this.On<iOS>().SetModalPresentationStyle(Device.Idiom == TargetIdiom.Tablet ? UIModalPresentationStyle.PageSheet : UIModalPresentationStyle.FormSheet);
                Page.SetPreferredStatusBarUpdateAnimation(this.On<iOS>(), UIStatusBarAnimation.Slide);
            }
            catch { }

            // For Android
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }
        }

        // [WebViewModalPage Constructor].-
        public WebViewModalPage(string title, string subTitle, string url)
        {
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);

            InitializeComponent();

            try
            {
                // This constructor uses FormSheet on every idiom, tablets included.
                this.On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);
                Page.SetPreferredStatusBarUpdateAnimation(this.On<iOS>(), UIStatusBarAnimation.Slide);
            }
            catch { }

            // For Android
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }

            // These controls exist only after InitializeComponent, so they must be set after that
            // call.
            lblTitle.Text = title;
            lblSubTitle.Text = subTitle;

            // The string converts implicitly to a URL web view source.
            webView.Source = url;

            // Add Effects
            btnClose.SetValue(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandProperty, (new Command(OnCloseCommand)));
        }

        // [WebViewModalPage Close Button command].
        public async void OnCloseCommand()
        {
            // This removes whichever modal is on top of the Shell navigation stack, with
            // animation.
            await Shell.Current.Navigation.PopModalAsync(true);
        }

        protected override void OnAppearing()
        {
            // For Android
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // This runs on every appearance, not only the first.
                AppShell.SetThemeExtras("");
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // For Android
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // The Android call runs before base.OnDisappearing.
                AppShell.SetThemeExtras("");
            }

            base.OnDisappearing();
        }
    }
}
