using System;
using System.Linq;
using System.Threading.Tasks;
using BelvoLix.Controls;
using BelvoLix.Infrastructure;
using BelvoLix.MaterialDesign;
using BelvoLix.Services;
using BelvoLix.ViewModels;
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace BelvoLix.Views
{
    public partial class HomeView : ContentPage
    {
        /// <summary>
        /// Set on first appearance so the one-minute refresh timer is registered once per page
        /// instance, not again each time the page reappears.
        /// </summary>
        private bool inited;
        /// <summary>
        /// Set before the first await in GetLocationAsync, so a second appearance during a slow
        /// lookup cannot start another lookup or version check.
        /// </summary>
        private bool geo;

        public HomeViewModel viewModel { get; set; }

        public HomeView()
        {
            // Applied app-wide through Application.Current, so iOS accessibility text scaling does
            // not resize named font sizes.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Application.Current.On<iOS>(), false);

            InitializeComponent();

            // The same instance serves as the XAML binding source and as the object the
            // code-behind calls on appearing and from the timer.
            BindingContext = viewModel = new HomeViewModel();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();


            viewModel.OnAppearing();

            // Order refresh errors are swallowed so the timer setup and location lookup below
            // still run.
            try
            {
                if (CurrentState.CurrentOrder != null)
                {
                    CurrentState.CurrentOrder.Refresh();
                }
            }
            catch { }

            if (!inited)
            {
                inited = true;

                // Returning true from the callback re-arms the timer, so viewModel.Refresh runs
                // every minute from the first appearance on.
                Device.StartTimer(TimeSpan.FromMinutes(1), () =>
                {
                   viewModel.Refresh();

                    return true; // True = Repeat again, False = Stop the timer
                });
            }

            try
            {
                // GetLocationAsync is async void and returns at its first await, so this catch
                // sees only synchronous errors; the method catches its own.
                GetLocationAsync();
            }
            catch { }
        }

        private async void CheckVersionAsync()
        {
            try
            {
                // Sets the store country the version plugin queries before comparing versions.
                Plugin.LatestVersion.CrossLatestVersion.Current.CountryCode = "at";
                bool isLatestVersion = await Plugin.LatestVersion.CrossLatestVersion.Current.IsUsingLatestVersion();
                if (!isLatestVersion)
                {
                    DependencyService.Get<IUpdateService>().ShowUpdatePage();
                }
            }
            catch { }
        }

        private async void GetLocationAsync()
        {
            if (geo) return;
            geo = true;

            try
            {
                // Uses the cached last known position without requesting a new fix; a null result
                // skips address filling but not the version check.
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    await GetLocation(location);
                }
            }
            catch { }

            try
            {
                // Runs once, after the location attempt, whether or not that attempt succeeded.
                CheckVersionAsync();
            }
            catch { }
        }

        /// <summary>
        /// Fills the cart from a position: coordinates always, then postal code, street, city and
        /// region only while they are still blank. Values already in the cart are never
        /// overwritten. Any failure is swallowed, leaving the cart partly filled.
        /// </summary>
        public async Task GetLocation(Location location)
        {
            try
            {
                CurrentState.Cart.CurrentLatitude = location.Latitude;
                CurrentState.Cart.CurrentLongitude = location.Longitude;

                var placemarks = await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude);

                var placemark = placemarks?.FirstOrDefault();
                if (placemark != null)
                {
                    // PLZ
                    if (string.IsNullOrWhiteSpace(CurrentState.Cart.PostalCode) && !string.IsNullOrWhiteSpace(placemark.PostalCode))
                    {
                        var ds = DependencyService.Get<IDataService>();
                        if (ds.IsDeliveryAreaSupported(placemark.PostalCode))
                        {
                            // Prefix match: a placemark code "1010" selects enabled areas whose
                            // code is "1010" or any longer code starting with it.
                            var areas = ds.GetDeliveryAreas(x =>
                                    x.IsEnabled &&
                                    x.PostalCode != null &&
                                    x.PostalCode.StartsWith(placemark.PostalCode));

                            DeliveryArea area = null;
                            if (areas != null && areas.Any())
                            {
                                if(areas.Count == 1)
                                {
                                    area = areas.FirstOrDefault();
                                }
                                else
                                {
                                    // 1. SubAdminArea z.B. Vienna
                                    // 2. AdminArea z.B. Wien

                                    try
                                    {
                                        // Sorting descending on a bool puts true first. For areas
                                        // with cities "Wien" and "Vienna" and a SubAdminArea of
                                        // "Vienna", the "Vienna" area wins. Ties keep list order
                                        // because LINQ ordering is stable.
                                        area = areas
                                            .OrderByDescending(x => x.City == placemark.SubAdminArea)
                                            .ThenByDescending(x => x.City == placemark.AdminArea)
                                            .FirstOrDefault();
                                    }
                                    catch { }
                                }
                            }

                            // With no area found the postal code stays blank, which also skips the
                            // street step below.
                            if (area != null)
                            {
                                CurrentState.Cart.PostalCode = area.PostalCode;
                            }

                            // Straße
                            if (!string.IsNullOrWhiteSpace(CurrentState.Cart.PostalCode) &&
                                string.IsNullOrWhiteSpace(CurrentState.Cart.Street))
                            {
                                // Takes the first known street whose name equals the placemark
                                // thoroughfare, ignoring case, and copies its city and region.
                                var street = AppDataFactory.Streets.FirstOrDefault(a =>
                                        a != null &&
                                        !string.IsNullOrWhiteSpace(a.Street) &&
                                        a.Street.Equals(placemark.Thoroughfare, StringComparison.OrdinalIgnoreCase));

                                if (street != null)
                                {
                                    CurrentState.Cart.Street = placemark.Thoroughfare;
                                    CurrentState.Cart.City = street.City;
                                    CurrentState.Cart.Region = street.Region;
                                }
                                else
                                {
                                    // Without a street match, city and region fall back to the
                                    // placemark's locality and sublocality, but only where still
                                    // empty.
                                    if (string.IsNullOrWhiteSpace(CurrentState.Cart.City))
                                    {
                                        CurrentState.Cart.City = placemark.Locality;
                                    }

                                    if (string.IsNullOrWhiteSpace(CurrentState.Cart.Region))
                                    {
                                        CurrentState.Cart.Region = placemark.SubLocality;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
