using BelvoLix.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderTypeSelectorModalPage : ContentPage
    {
        public OrderTypeSelectorModalPage()
        {
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
            try
            {
                On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);
                On<iOS>().SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.Slide);
            }
            catch (Exception) { }
            if (DeviceInfo.Platform == DevicePlatform.Android)
                AppShell.SetThemeExtras("");
        }

        protected override void OnAppearing()
        {
            // Falls beim Laden der Seite der Wartebildschirm noch sichtbar ist, schalten wir diesen aus.
            try { DependencyService.Get<ILodingPageService>().HideLoadingPage(); } catch (Exception) { }
            if (DeviceInfo.Platform == DevicePlatform.Android) // Android-Styles im shell-Layout ändern - nötig für Hintergrundfarbe und Kopfzeilenfarbe.
                AppShell.SetThemeExtras("");
            base.OnAppearing();
            // Falls beim Laden der Seite der Wartebildschirm noch sichtbar ist, schalten wir diesen aus.
            try { DependencyService.Get<ILodingPageService>().HideLoadingPage(); } catch (Exception) { }
        }

        protected override void OnDisappearing()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android) // Android-Styles im shell-Layout ändern - nötig für Hintergrundfarbe und Kopfzeilenfarbe.
                AppShell.SetThemeExtras("");
            base.OnDisappearing();
        }

        private async void btnPickup_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<IDataService>().SetOrderType(OrderType.Pickup);
            await Shell.Current.Navigation.PopModalAsync();
        }

        private async void btnDelivery_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<IDataService>().SetOrderType(OrderType.Delivery);
            await Shell.Current.Navigation.PopModalAsync();
        }
    }
}
