/*
 * Menu page where users build an order. The constructor creates an OrderViewModel and registers it
 * with the cart. The first OnAppearing shows a loading page. After a short delay it binds the
 * category repeater, starts the view model and reads the device location to prefill the cart's
 * delivery address. When the items finish loading, the loading page is hidden, and timed callbacks
 * show the spin-to-win banner and prompt for an order type. The isInView and isVisibleNow flags
 * are set on appearing and cleared on disappearing. Timers, scroll handling and prompts check
 * these flags so they stop acting once the page is gone.
 */
using BelvoLix.Controls;
using BelvoLix.Infrastructure;
using BelvoLix.Services;
using BelvoLix.ViewModels;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderView : ContentPage
    {
        public OrderViewModel viewModel { get; set; }

        /// <summary>
        /// The iOS font-scaling setting is applied through Application.Current, so it affects the
        /// whole app, not only this page. The view model is both the binding context and
        /// CurrentState.Cart.OrderViewModel, so cart code and the page work on the same instance.
        /// Each new OrderView replaces the cart's reference. The Scrolled handler is attached after
        /// InitializeComponent because scrollView is created there.
        /// </summary>
        public OrderView()
        {
            lastText = "";
            Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();

            BindingContext = viewModel = new OrderViewModel();
            CurrentState.Cart.OrderViewModel = viewModel;
            _service = DependencyService.Get<IDataService>();
            scrollView.Scrolled += ScrollView_Scrolled;
        }

        /// <summary>
        /// Becomes true on the first OnAppearing, so the loading page is created and shown only
        /// once per page instance.
        /// </summary>
        private bool inited;
        private IDataService _service;
        /// <summary>
        /// Set to true just before the order-type selector is shown.
        /// </summary>
        private bool ignoreOnce;
        /// <summary>
        /// True from the delayed step in OnAppearing until OnDisappearing. The order-type prompt
        /// timer checks it before showing the selector.
        /// </summary>
        private bool isVisibleNow;
        private bool isWindowVisible;
        /// <summary>
        /// True from the start of OnAppearing until OnDisappearing. It gates ScrolledEvent and
        /// keeps the once-per-second spin timer alive.
        /// </summary>
        private bool isInView = false;
        /// <summary>
        /// Together with eventScrollPosition, this lets OnScrolled detect that the offset stopped
        /// changing over its 250 ms wait.
        /// </summary>
        private double lastScrollPosition;
        private double eventScrollPosition;
        /// <summary>
        /// Set before the first await in GetLocationAsync and never reset. A second call, even
        /// during a pending lookup, returns at once, so the location lookup runs at most once per
        /// page.
        /// </summary>
        private bool geo = false;
        /// <summary>
        /// ischanging and lastText hold the search debounce state shared by all pending
        /// SearchBar_TextChanged chains.
        /// </summary>
        private bool ischanging;
        private string lastText;

        /// <summary>
        /// Clearing both flags stops pending work on its next check. The spin timer returns false,
        /// and the order-type prompt and ScrolledEvent are skipped.
        /// </summary>
        protected override void OnDisappearing()
        {
            isVisibleNow = false;
            isInView = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// Fire-and-forget (async void), so callers cannot await it, and any failure in the lookup
        /// ends it silently. The loading page is hidden both before and after the lookup. Each hide
        /// has its own try block, so a failing hide does not stop the lookup.
        /// </summary>
        async void GetLocationAsync()
        {


            if (geo)
                return;

            geo = true;

            try
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
                catch
                {

                }

                // Uses the cached last-known fix rather than requesting a new one. When no fix is
                // cached, the result is null and the cart is left unchanged.
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    await GetLocation(location);
                }
            }
            catch
            {

            }

            try
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();


            }
            catch
            {

            }

        }

        /// <summary>
        /// Reverse-geocodes the location and uses only the first placemark. The cart is changed
        /// only when it has no postal code yet and the service reports the placemark's postal code
        /// as a supported delivery area. In that case it fills the postal code from a matching
        /// delivery area and, where possible, the street, city and region. The loading page is
        /// hidden at the end whether or not the lookup succeeded.
        /// </summary>
        public async Task GetLocation(Location location)
        {
            try
            {
                var txt = $"Latitude: {location.Latitude}\n" + $"Longitude: {location.Longitude}\n";

                var placemarks = await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude);
                var placemark = placemarks?.FirstOrDefault();

                if (placemark != null)
                {
                    txt = "\n" +
                          $"{placemark.Thoroughfare}\n" +
                          $"{placemark.SubLocality}\n" +
                          $"{placemark.Locality} {placemark.SubAdminArea}\n" +
                          $"{placemark.PostalCode}\n" +
                          $"{placemark.AdminArea}\n" +
                          $"{placemark.CountryName}\n" +
                          $"CountryCode: {placemark.CountryCode}\n" +
                          "";

                    if (string.IsNullOrWhiteSpace(CurrentState.Cart.PostalCode) && !string.IsNullOrWhiteSpace(placemark.PostalCode) && _service.IsDeliveryAreaSupported(placemark.PostalCode))
                    {
                        // Prefix match: a placemark postal code of "80331" selects every enabled
                        // area whose code begins with "80331".
                        var deliveryAreas = _service.GetDeliveryAreas(x => x.IsEnabled && x.PostalCode != null && x.PostalCode.StartsWith(placemark.PostalCode));
                        DeliveryArea da = null;
                        if (deliveryAreas != null && deliveryAreas.Any())
                        {
                            if (deliveryAreas.Count == 1)
                            {
                                da = deliveryAreas.FirstOrDefault();
                            }
                            else
                            {
                                try
                                {
                                    // OrderByDescending on a bool puts true first, so areas whose
                                    // City equals SubAdminArea come first, then those whose City
                                    // equals AdminArea. The sort is stable, so ties keep the
                                    // service's order. For example, with areas in cities [A, B]
                                    // and SubAdminArea B, area B is chosen. If neither city
                                    // matches, the first area in service order is chosen.
                                    da = deliveryAreas.OrderByDescending(x => x.City == placemark.SubAdminArea).ThenByDescending(x => x.City == placemark.AdminArea).FirstOrDefault();
                                }
                                catch
                                {
                                }
                            }
                        }

                        // When no area matched, the cart's postal code stays blank, so the street
                        // step below is skipped.
                        if (da != null)
                        {
                            CurrentState.Cart.PostalCode = da.PostalCode;
                        }

                        if (!string.IsNullOrWhiteSpace(CurrentState.Cart.PostalCode) && string.IsNullOrWhiteSpace(CurrentState.Cart.Street))
                        {
                            // The street must match a known street name, ignoring case. On a
                            // match, street, city and region are all taken from it. Otherwise,
                            // only a blank city or region is filled from the placemark, and the
                            // street stays empty.
                            var street = AppDataFactory.Streets.FirstOrDefault(a => a != null && !string.IsNullOrWhiteSpace(a.Street) && a.Street.Equals(placemark.Thoroughfare, StringComparison.OrdinalIgnoreCase));
                            if (street != null)
                            {
                                CurrentState.Cart.Street = placemark.Thoroughfare;
                                CurrentState.Cart.City = street.City;
                                CurrentState.Cart.Region = street.Region;
                            }
                            else
                            {
                                if (string.IsNullOrWhiteSpace(CurrentState.Cart.City))
                                {
                                    CurrentState.Cart.City = placemark.Locality;
                                }

                                if (string.IsNullOrWhiteSpace(CurrentState.Cart.Region))
                                    CurrentState.Cart.Region = placemark.SubLocality;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            try
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();


            }
            catch
            {

            }
        }

        /// <summary>
        /// isInView is set first so that the spin timer started below keeps running. The repeater
        /// binding, view model start and location lookup are deferred to a main-thread callback
        /// after a delay, so the loading page is shown before the items load.
        /// </summary>
        protected override void OnAppearing()
        {
            isInView = true;
            if (!inited)
            {
                inited = true;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingPage());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
            }
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(async () =>
            {


                // The wait is 500 ms on every platform, plus 300 ms on Android, giving 800 ms
                // there.
                await Task.Delay(500);

                if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
                {
                    await Task.Delay(300);
                }
                isVisibleNow = true;
                // ItemsSource is null only until the first successful binding. Later appearances
                // only set isVisibleNow, and do not reload categories or repeat the location
                // lookup.
                if (RepeaterItems.ItemsSource == null)
                {
                    RepeaterItems.SetBinding(Repeater.ItemsSourceProperty, "Categories");
                    viewModel.OnAppearing();
                    GetLocationAsync();
                }
            });

            try
            {
                // ValidThru is converted to local time before being compared with DateTime.Now. A
                // timer starts only when spin-to-win is enabled or an unexpired win exists. Each
                // appearance that passes this check starts its own timer.
                if (AppDataFactory.Current.isSpin2WinEnabled || (AppDataFactory.Current.winEntry != null && AppDataFactory.Current.winEntry.ValidThru.ToLocalTime() > DateTime.Now))
                {
                    // Ticks every second. The return value keeps the timer running while the page
                    // is in view and no valid win exists. It stops on the first tick that finds an
                    // unexpired win entry, or once the page has disappeared.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        var winIsValid = false;

                        try
                        {
                            // hasWin additionally needs a SpinWin whose Win is true. An unexpired
                            // entry without a win therefore goes to the else branch, which hides
                            // both spin banners.
                            var hasWin = AppDataFactory.Current.winEntry != null && AppDataFactory.Current.winEntry.ValidThru.ToLocalTime() > DateTime.Now && AppDataFactory.Current.winEntry.SpinWin != null && AppDataFactory.Current.winEntry.SpinWin.Win;

                            winIsValid = AppDataFactory.Current.winEntry != null && AppDataFactory.Current.winEntry.ValidThru.ToLocalTime() > DateTime.Now;

                            if (winIsValid)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (hasWin)
                                    {
                                        // The check stops a later tick, from another timer started
                                        // on a new appearance, from rebuilding the banner while it
                                        // is shown.
                                        if (!viewModel.IsSpinResultVisible)
                                        {
                                            var spinResult = AppDataFactory.Current.winEntry.SpinWin;
                                            // The banner text depends on the win type: a discount
                                            // uses the segment name, a product uses the product
                                            // name, and delivery cost uses a fixed text. Any other
                                            // type leaves SpinResult unchanged but still makes the
                                            // banner visible.
                                            if (spinResult.WinType == SpinSegmentWinType.Discount)
                                            {
                                                viewModel.SpinResult = "Glücksrad-Gewinn: " + spinResult.Name + " Rabatt!";
                                            }
                                            else if (spinResult.WinType == SpinSegmentWinType.Product)
                                            {
                                                viewModel.SpinResult = "Glücksrad-Gewinn: " + spinResult.WinProductName;
                                            }
                                            else if (spinResult.WinType == SpinSegmentWinType.DeliveryCost)
                                            {
                                                viewModel.SpinResult = "Glücksrad-Gewinn: Gratis Lieferung";
                                            }

                                            viewModel.IsSpinResultVisible = true;


                                            // One-shot timer (returns false) that hides the spin
                                            // page 1.5 s after the win banner appears. The hide is
                                            // wrapped in a try block so a failing spin service
                                            // cannot break the timer.
                                            Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
                                            {
                                            try
                                            {
                                                Device.BeginInvokeOnMainThread(() =>
                                                {

                                                    try
                                                    {
                                                        DependencyService.Get<ISpinService>().HideSpinPage();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                });
                                            }
                                            catch { }

                                            return false;
                                        });
                                        }
                                    }
                                    else
                                    {
                                        if (viewModel.IsSpin2WinVisible || viewModel.IsSpinResultVisible)
                                        {
                                            viewModel.SpinResult = "";
                                            viewModel.IsSpinResultVisible = false;
                                            viewModel.IsSpin2WinVisible = false;
                                        }
                                    }
                                });
                            }

                        }
                        catch
                        {

                        }
                        return isInView && !winIsValid;
                    });
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Runs on every scroll tick. OnScrolled does the debouncing.
        /// </summary>
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            OnScrolled();
        }

        /// <summary>
        /// Hides the loading page and schedules two one-shot timers. After 2 s, the spin-to-win
        /// banner visibility is set from the service. After 5 s, if the page is still visible and
        /// no order type has been chosen, the order-type selector is shown.
        /// </summary>
        private void RepeaterItems_ItemsFinishedLoading(object sender, EventArgs e)
        {
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            Device.StartTimer(TimeSpan.FromMilliseconds(2000), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    viewModel.IsSpin2WinVisible = _service.ShouldShowSpin2Win();
                });
                return false;
            });

            Device.StartTimer(TimeSpan.FromMilliseconds(5000), () =>
        {
            if (isVisibleNow)
            {
                var orderType = _service.GetCurrentOrderType();
                if (orderType == OrderType.NotSet)
                {
                    ignoreOnce = true;
                    _service.ShowOrderTypeSelector();
                }
            }
            return false;
        });

        }

        /// <summary>
        /// Finds the first repeater child whose MenuCategory has the same category name as the
        /// selected segment, and scrolls it to the top with animation. Categories with duplicate
        /// names always resolve to the first one. A child whose BindingContext is not a
        /// MenuCategory throws on the cast, which ends the search silently.
        /// </summary>
        private async void segment_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedItem = (segment.ItemSelected as MenuCategory);

                var children = RepeaterItems.Children;
                var foundItem = children.FirstOrDefault(x => x.BindingContext != null && ((MenuCategory)x.BindingContext).Category?.name == selectedItem?.Category?.name);

                if (foundItem != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await scrollView.ScrollToAsync(foundItem, ScrollToPosition.Start, true);
                    });
                }
            }
            catch
            {

            }


        }

        /// <summary>
        /// Toggles the search panel. While it is visible, the segment's top margin changes from 2
        /// to -2. After a 200 ms one-shot timer, focus moves to the search bar, or back to the
        /// segment when the panel closes.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            SearchBarPanel.IsVisible = !SearchBarPanel.IsVisible;

            if (SearchBarPanel.IsVisible)
            {
                segment.Margin = new Thickness(1, -2, 4, 2);
                Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SearchBar.Focus();
                    });
                    return false;
                });
            }
            else
            {
                segment.Margin = new Thickness(1, 2, 4, 2);
                Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SearchBar.Unfocus();
                        segment.Focus();
                    });
                    return false;
                });
            }
        }

        /// <summary>
        /// Each text change starts its own chain. After 150 ms the current text is stored in the
        /// shared lastText, and 250 ms later FilterItems runs only if the text still equals
        /// lastText. A keystroke inside that window makes the pending chain skip filtering, and the
        /// newer chain filters instead.
        /// </summary>
        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            ischanging = true;
            await Task.Delay(150);
            lastText = SearchBar.Text ?? "";
            Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
            {
                ischanging = lastText != SearchBar.Text;
                if (!ischanging)
                {
                    FilterItems();
                    ischanging = false;
                }
                return false;
            });

        }

        /// <summary>
        /// Blank or whitespace text resets the search through the view model. Any other text is
        /// passed to the search bar's SearchCommand. If no SearchCommand is set, the call throws
        /// and is caught, and no filtering happens.
        /// </summary>
        void FilterItems()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(SearchBar.Text))
                {
                    viewModel.OnClearSearchTerm();
                }
                else
                {
                    SearchBar.SearchCommand.Execute(SearchBar.Text);
                }
            }
            catch
            {
            }
        }
    }
}
