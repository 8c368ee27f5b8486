/*
 * Variant of the order page. It shares the view model with the cart the same way, and uses the
 * same location-based address prefill, category scrolling and search debounce. It differs in the
 * appearance sequence, the order-type prompt fires after 4 s, and a settled scroll calls
 * Sheet.OnSoftChange. It adds SimulateOnAppearing, which repeats the delayed load step without the
 * page lifecycle. isVisibleNow is set by the delayed step and cleared on disappearing, and it
 * gates the scroll callback and the prompt.
 */
using BelvoLix.Infrastructure;
using BelvoLix.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderViewTest : ContentPage
    {
        IDataService _service;
        /// <summary>
        /// As in OrderView, the view model is both the binding context and
        /// CurrentState.Cart.OrderViewModel. The Scrolled handler is attached after
        /// InitializeComponent creates scrollView.
        /// </summary>
        public OrderViewTest()
        {
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
            this.BindingContext = viewModel = new ViewModels.OrderViewModel();
            CurrentState.Cart.OrderViewModel = this.viewModel;
            _service = DependencyService.Get<IDataService>();
            scrollView.Scrolled += ScrollView_Scrolled;
        }
        /// <summary>
        /// Set to true synchronously at the end of the first OnAppearing, before the delayed step
        /// runs.
        /// </summary>
        bool inited = false;
        bool ignoreOnce = false;
        bool isVisibleNow;
        double lastScrollPosition = 0;
        double eventScrollPosition = 0;
        public ViewModels.OrderViewModel viewModel { get; set; }
        /// <summary>
        /// Only isVisibleNow is cleared. The scroll callback and the 4 s order-type prompt check
        /// this flag before acting.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isVisibleNow = false;
        }
        /// <summary>
        /// Fire-and-forget. There is no guard against repeated calls and no loading-page handling,
        /// and any failure ends the lookup silently. A null last-known location leaves the cart
        /// unchanged.
        /// </summary>
        async void GetLocationAsync()
        {
            try
            {
                Location loc = await Geolocation.GetLastKnownLocationAsync();
                if (loc != null)
                {
                    await GetLocation(loc);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reverse-geocodes and uses only the first placemark. It acts only when the cart has no
        /// postal code and the placemark's postal code is a supported delivery area. A second call
        /// after the postal code is filled does nothing.
        /// </summary>
        public async Task GetLocation(Location location)
        {
            try
            {
                IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude);
                var placemark = placemarks?.FirstOrDefault();
                if (placemark != null)
                {
                    if (string.IsNullOrWhiteSpace(CurrentState.Cart.PostalCode) && !string.IsNullOrWhiteSpace(placemark.PostalCode))
                    {
                        if (_service.IsDeliveryAreaSupported(placemark.PostalCode))
                        {
                            // Prefix match: a placemark code of "80331" selects enabled areas
                            // whose codes begin with "80331".
                            var deliveryAreas = _service.GetDeliveryAreas(x => x.IsEnabled && x.PostalCode != null && x.PostalCode.StartsWith(placemark.PostalCode));
                            DeliveryArea area = null;
                            if (deliveryAreas != null && deliveryAreas.Any())
                            {
                                if (deliveryAreas.Count == 1)
                                {
                                    area = deliveryAreas.FirstOrDefault();
                                }
                                else
                                {
                                    try
                                    {
                                        // Stable sort with true first: areas whose City equals
                                        // SubAdminArea win, then those whose City equals
                                        // AdminArea. Otherwise the first area in service order is
                                        // chosen.
                                        area = deliveryAreas.OrderByDescending(x => x.City == placemark.SubAdminArea).ThenByDescending(x => x.City == placemark.AdminArea).FirstOrDefault();
                                    }
                                    catch { }
                                }
                            }
                            if (area != null)
                            {
                                CurrentState.Cart.PostalCode = area.PostalCode;
                            }
                            // When no area matched, the postal code is still blank, so the street
                            // step is skipped.
                            if (!string.IsNullOrWhiteSpace(CurrentState.Cart.PostalCode) && string.IsNullOrWhiteSpace(CurrentState.Cart.Street))
                            {
                                // On a case-insensitive street match, street, city and region come
                                // from the street data. Otherwise, only a blank city or region is
                                // filled from the placemark.
                                var streetData = AppDataFactory.Streets.FirstOrDefault(a => a != null && !string.IsNullOrWhiteSpace(a.Street) && a.Street.Equals(placemark.Thoroughfare, StringComparison.OrdinalIgnoreCase));
                                if (streetData != null)
                                {
                                    CurrentState.Cart.Street = placemark.Thoroughfare;
                                    CurrentState.Cart.City = streetData.City;
                                    CurrentState.Cart.Region = streetData.Region;
                                }
                                else
                                {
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
        /// <summary>
        /// Runs the same delayed step as OnAppearing, without the loading page, base.OnAppearing or
        /// any change to inited. Before the page has ever appeared, inited is false, so every call
        /// rebinds the repeater, restarts the view model and repeats the location lookup.
        /// </summary>
        public void SimulateOnAppearing()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(500);
                isVisibleNow = true;
                if (!inited || RepeaterItems.ItemsSource == null)
                {
                    RepeaterItems.SetBinding(Controls.Repeater.ItemsSourceProperty, "Categories");
                    viewModel.OnAppearing();
                    GetLocationAsync();
                }
            });
        }
        /// <summary>
        /// The loading page is created and shown only on the first appearance. inited is set only
        /// after the delayed step is scheduled, and that step runs 500 ms later.
        /// </summary>
        protected override void OnAppearing()
        {
            if (!inited)
            {
                var loadingPageService = DependencyService.Get<ILodingPageService>();
                loadingPageService.InitLoadingPage(new LoadingPage());
                loadingPageService.ShowLoadingPage();
            }
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(500);
                isVisibleNow = true;
                // By the time this runs, inited is already true, so in practice only a null
                // ItemsSource triggers loading. That makes loading happen once unless the binding
                // is cleared.
                if (!inited || RepeaterItems.ItemsSource == null)
                {
                    RepeaterItems.SetBinding(Controls.Repeater.ItemsSourceProperty, "Categories");
                    viewModel.OnAppearing();
                    GetLocationAsync();
                }
            });
            if (!inited)
            {
                inited = true;
            }
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            OnScrolled();
        }
        /// <summary>
        /// Stores the offset in the shared eventScrollPosition and waits 250 ms. If the offset then
        /// equals the latest stored value and the page is visible, Sheet.OnSoftChange is called.
        /// </summary>
        async void OnScrolled()
        {
            try
            {
                eventScrollPosition = scrollView.ScrollY;
                await Task.Delay(250);
                lastScrollPosition = scrollView.ScrollY;
                if (isVisibleNow && lastScrollPosition == eventScrollPosition)
                {
                    Sheet.OnSoftChange();
                }
            }
            catch { }
        }
        /// <summary>
        /// Hides the loading page and starts a one-shot 4 s timer. If the page is still visible and
        /// no order type has been chosen, the timer shows the order-type selector.
        /// </summary>
        private void RepeaterItems_ItemsFinishedLoading(object sender, EventArgs e)
        {
            var loadingPageService = DependencyService.Get<ILodingPageService>();
            loadingPageService.HideLoadingPage();
            Device.StartTimer(TimeSpan.FromMilliseconds(4000), () =>
            {
                if (isVisibleNow)
                {
                    if (_service.GetCurrentOrderType() == OrderType.NotSet)
                    {
                        ignoreOnce = true;
                        _service.ShowOrderTypeSelector();
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Scrolls, with animation, to the first repeater child whose category name equals the
        /// selected segment's. A failed cast or lookup is swallowed.
        /// </summary>
        private async void segment_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                MenuCategory selectedItem = segment.ItemSelected as MenuCategory;
                var items = RepeaterItems.Children;
                var foundItem = items.FirstOrDefault(x => x.BindingContext != null && ((MenuCategory)x.BindingContext).Category?.name == selectedItem?.Category?.name);
                if (foundItem != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await scrollView.ScrollToAsync(foundItem, ScrollToPosition.Start, true);
                    });
                }
            }
            catch { }
        }

        /// <summary>
        /// Toggles the search panel and shifts the segment's top margin between -2 and 2. Focus
        /// moves to the search bar, or back to the segment, after a 200 ms one-shot timer.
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

        bool ischanging = false;
        string lastText = "";
        /// <summary>
        /// Each change stores the text in the shared lastText after 150 ms. 250 ms later,
        /// FilterItems runs only if the text still matches, so a keystroke within that window
        /// cancels this chain's filtering.
        /// </summary>
        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            ischanging = true;
            await Task.Delay(150);
            lastText = this.SearchBar.Text ?? "";
            Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
            {
                ischanging = lastText != this.SearchBar.Text;
                if (!ischanging)
                {
                    FilterItems();
                    ischanging = false;
                }
                return false;
            });
        }
        /// <summary>
        /// Blank text resets the search through the view model, and any other text runs the search
        /// bar's SearchCommand. An exception, such as from a missing command, is swallowed.
        /// </summary>
        void FilterItems()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.SearchBar.Text))
                {
                    viewModel.OnClearSearchTerm();
                }
                else
                {
                    SearchBar.SearchCommand.Execute(this.SearchBar.Text);
                }
            }
            catch { }
        }
    }
}
