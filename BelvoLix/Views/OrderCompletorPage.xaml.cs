/*
 * Prepares an order-completion page: when it appears, it posts three actions to the main thread
 * that work on the shared CurrentState.Cart. The first refreshes the cart's data, address and
 * person details. The second picks a default office only if none is selected yet, preferring the
 * office with the smallest GetDistance result from the current position, then the first office,
 * then the merchant name. The third copies the cart's name, phone, company and address values into
 * the page's fields after a short delay, then refreshes the cart again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using BelvoLix.Services;
using BelvoLix.Infrastructure;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderCompletorPage : ContentPage
    {
        public OrderCompletorPage()
        {
            // Turns off iOS accessibility scaling of named font sizes on the whole application
            // before the page's XAML is loaded.
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    CurrentState.Cart.Refresh();
                    CurrentState.Cart.RefreshAddress();
                    CurrentState.Cart.RefreshPerson();
                });

            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    try
                    {
                        // An office the user already chose is kept, so this block runs only while
                        // SelectedOffice is null or blank.
                        if (string.IsNullOrWhiteSpace(CurrentState.Cart.SelectedOffice)==false) return;
                        string selectedOffice = "";
                        List<Infrastructure.Office> officesItems =
                                    await DependencyService.Get<IDataService>().GetOffices((x) => { return true; });
                        try
                        {
                            // Ranking needs more than one office and both coordinates above zero;
                            // a longitude of -73, for example, skips ranking and falls through to
                            // the first office.
                            if(officesItems.Count>1 && CurrentState.Cart.CurrentLatitude > 0 && CurrentState.Cart.CurrentLongitude > 0)
                            {
                                var offices = from x in officesItems
                                              let distance = CurrentState.Cart.GetDistance(CurrentState.Cart.CurrentLongitude,
                                                            CurrentState.Cart.CurrentLatitude,
                                                            x.Geopoint.Longitude, x.Geopoint.Latitude)
                                              orderby distance
                                              select new {Distance=distance, Office = x};
                                // The query is ordered ascending, so the first entry is the office
                                // with the smallest GetDistance value; any exception here is
                                // swallowed and leaves selectedOffice empty for the fallback
                                // below.
                                var officeDetails = offices.FirstOrDefault();
                                if (officeDetails != null)
                                    selectedOffice = officeDetails.Office.Name;
                            }
                        }catch { }
                        try
                        {
                            if (string.IsNullOrWhiteSpace(selectedOffice))
                            {
                                if(officesItems.Any())
                                    selectedOffice = officesItems.FirstOrDefault().Name;
                                else
                                    selectedOffice = GlobalSettings.MERCHANT_NAME;
                            }
                        }
                        catch { }
                        // If GetOffices or anything above throws, the outer catch leaves
                        // SelectedOffice unchanged.
                        CurrentState.Cart.SelectedOffice = selectedOffice;
                    }
                    catch { }
                });
            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await Task.Delay(50);
                    // Both name fields and both phone fields receive the same cart value.
                    fullName.Text = CurrentState.Cart.FullName;
                    fullName2.Text = CurrentState.Cart.FullName;
                    phone.Text = CurrentState.Cart.Phone;
                    phone2.Text = CurrentState.Cart.Phone;
                    companyName.Text = CurrentState.Cart.CompanyName;
                    addressLine1.Text = CurrentState.Cart.AddressLine1;
                    addressLine2.Text = CurrentState.Cart.AddressLine2;
                    CurrentState.Cart.Refresh();
                });
        }

    }
}
