/*
 * Shows the view model's location as one pin on an OpenStreetMap tile map in EPSG:3857. The
 * constructor creates and binds the view model before calling SetupMap, because SetupMap reads its
 * Latitude, Longitude and FullAddress. On Android, SetThemeExtras is called at construction and
 * again each time the page appears or disappears.
 */
using BelvoLix.ViewModels;
using Mapsui.Extensions;
using Mapsui.Layers;
using Mapsui.UI.Forms;
using Mapsui.Utilities;
using Mapsui.Widgets;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using BelvoLix.Infrastructure;
using System.ComponentModel;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPage, INotifyPropertyChanged

    {

        public ContactPageViewModel viewModel { get; set; }

        public ContactPage()

        {
            // This is set on Application.Current, so it applies to the whole app on iOS, not only
            // this page.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(
         Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();

            // Must run before SetupMap, which dereferences viewModel.
            BindingContext = viewModel = new ContactPageViewModel();

            try
            {
                // Tablets get PageSheet and phones FormSheet when this page is presented modally.
                On<iOS>().SetModalPresentationStyle(Device.Idiom == TargetIdiom.Tablet ? UIModalPresentationStyle.PageSheet : UIModalPresentationStyle.FormSheet);
                On<iOS>().SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.Slide);               
               
            }
            catch {  }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {

                AppShell.SetThemeExtras("");
            }

            SetupMap();

        }

        public void SetupMap()
        {

            try
            {
                var map = new Mapsui.Map
                {
                    CRS = "EPSG:3857",

                };
                // FromLonLat below yields spherical-mercator metres, matching this CRS and the
                // OpenStreetMap tiles.
                var tileLayer = Mapsui.Tiling.OpenStreetMap.CreateTileLayer();
                tileLayer.Attribution.Enabled = false;
                map.Layers.Add(new[] { tileLayer });

                // Removing the default widgets and locking rotation leave only the tiles and the
                // pin.
                map.Widgets.Clear();
                map.RotationLock = true;

                // Home targets the same point and zoom as the initial CenterOn/ZoomTo calls.
                // FromLonLat takes longitude first, unlike Position on the pin, which takes
                // latitude first.
                map.Home = n => n.NavigateTo(Mapsui.Projections.SphericalMercator.FromLonLat(viewModel.Longitude, viewModel.Latitude).ToMPoint(), map.Resolutions[15]);

                // A duration of 0 jumps straight to the location with no animation.
                mapView.Navigator.CenterOn(Mapsui.Projections.SphericalMercator.FromLonLat(viewModel.Longitude, viewModel.Latitude).ToMPoint(), 0);
                mapView.Navigator.ZoomTo(map.Resolutions[15], 0);

           
                Pin p = new Pin(mapView);
                p.Label = GlobalSettings.MERCHANT_NAME;

                p.Type = PinType.Pin;
                p.Scale = 0.7f;

                p.Address = viewModel.FullAddress;
                p.Position = new Mapsui.UI.Forms.Position(viewModel.Latitude, viewModel.Longitude);

                // Color is a struct, so the pin keeps the colour pancake1 has now and does not
                // track later changes.
                p.Color = pancake1.BackgroundColor;

                mapView.Pins.Add(p);

                // The map is assigned only after the pin has been added.
                mapView.Map = map;

            }
            catch { }
        }

        protected override void OnAppearing()
        {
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

        void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {


        }

    }
}
