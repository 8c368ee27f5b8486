/*
 * Edits the delivery address and contact details held in CurrentState.Cart. When the page appears
 * it restores the cart's postal code into the picker, or falls back to the first entry. Changing
 * the picker's postal code clears the street-level fields and caches the cart at once. SaveData,
 * reached through the save button or the view model's command, checks the required fields,
 * title-cases the names, writes every field back to the cart, caches it and pops the page.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BelvoLix.Infrastructure;
using BelvoLix.Services;
using BelvoLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressEditorPage : ContentPage
    {
        public AddressEditorViewModel viewModel { get; set; }

        public AddressEditorPage()
        {
            // This is set on Application.Current, so named font sizes stop following iOS
            // accessibility scaling across the whole app, not only on this page.
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
            // Wrapping SaveData in a Command lets the view model start the same validation and
            // save as the image button.
            BindingContext = this.viewModel = new AddressEditorViewModel(new Command(SaveData));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Any exception in the restore below is swallowed, so a failed lookup only leaves the
            // picker's selection as it was.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(50); 

                try 
                {
                    string savedZip = CurrentState.Cart.PostalCode;
                    
                    if (!string.IsNullOrWhiteSpace(savedZip))
                    {
                        var list = viewModel.PostalCodes;
                        if (list != null && savedZip.Any())
                        {
                            // The index into PostalCodes is used directly as the picker index, so
                            // the picker's items must be in the same order as that list.
                            int index = list.IndexOf(savedZip);
                            
                            if (index >= 0)
                            {
                                var area = DependencyService.Get<IDataService>().GetDeliveryAreas(x => x.PostalCode == savedZip).FirstOrDefault();
                                if (area != null)
                                {
                                    CurrentState.Cart.City = area.City;
                                    CurrentState.Cart.Region = area.City;
                                }
                                
                                // Setting the index raises pickerPostalCodes_SelectedIndexChanged,
                                // but the selected code equals Cart.PostalCode here, so no address
                                // fields are cleared.
                                pickerPostalCodes.SelectedIndex = index;
                            }
                        }
                    }
                    
                    // The fallback also raises the selection handler. If the cart held no code or
                    // a code not in the list, the first code is stored and street, number, stairs,
                    // floor and door are cleared.
                    if (pickerPostalCodes.SelectedIndex == -1 && pickerPostalCodes.Items.Count > 0)
                    {
                        pickerPostalCodes.SelectedIndex = 0;
                    }
                }
                catch
                {
                }
            });
        }

        private async void BorderlessEntry_Focused(object sender, FocusEventArgs e)
        {
            // A new StreetSelectorPage is pushed modally each time the entry gains focus.
            await Shell.Current.Navigation.PushModalAsync(new StreetSelectorPage());
        }

        private void BorderlessEntry_Unfocused(object sender, FocusEventArgs e)
        {
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            SaveData();
        }

        /// <summary>
        /// Checks run in this order: postal code, street, house number, first name, last name,
        /// phone. The first failure shows an alert, focuses that field and returns before anything
        /// is written to the cart. Stairs, floor, door, company, note and email may be empty. Any
        /// exception ends the save silently.
        /// </summary>
        public async void SaveData()
        {
            try
            {
                string postalCode = pickerPostalCodes.SelectedItem?.ToString() ?? "";
                string street = (CurrentState.Cart.Street ?? "").Trim();
                string streetNumber = (CurrentState.Cart.StreetNumber ?? "").Trim();
                string stairs = (CurrentState.Cart.Stairs ?? "").Trim();
                string floor = (CurrentState.Cart.Floor ?? "").Trim();
                string door = (CurrentState.Cart.Door ?? "").Trim();
                string companyName = (CurrentState.Cart.CompanyName ?? "").Trim();
                string addressNote = (CurrentState.Cart.AddressNote ?? "").Trim();
                string firstName = (CurrentState.Cart.FirstName ?? "").Trim();
                string lastName = (CurrentState.Cart.LastName ?? "").Trim();
                string phone = (CurrentState.Cart.Phone ?? "").Trim();
                string email = (CurrentState.Cart.Email ?? "").Trim();
                
                if (string.IsNullOrWhiteSpace(postalCode))
                {
                    await Shell.Current.DisplayAlert("Fehler", "Bitte wählen Sie Ihre Postleitzahl", "OK");
                    pickerPostalCodes.Focus();
                    return;
                }

                // Title-casing runs before the empty checks. A whitespace-only name becomes "" and
                // fails as missing.
                street = ToTitleCase(street);
                firstName = ToTitleCase(firstName);
                lastName = ToTitleCase(lastName);

                if (string.IsNullOrWhiteSpace(street))
                {
                    await Shell.Current.DisplayAlert("Fehler", "Bitte geben Sie Ihre Adresse ein!", "OK");
                    txtAddress.Focus();
                    return;
                }
                
                if (string.IsNullOrWhiteSpace(streetNumber))
                {
                    await Shell.Current.DisplayAlert("Fehler", "Bitte geben Sie Ihre Hausnummer ein!", "OK");
                    txtStreetNumber.Focus();
                    return;
                }

                if (string.IsNullOrWhiteSpace(firstName))
                {
                    await Shell.Current.DisplayAlert("Fehler", "Bitte geben Sie Ihren Vornamen ein!", "OK");
                    txtFirstName.Focus();
                    return;
                }
                
                if (string.IsNullOrWhiteSpace(lastName))
                {
                    await Shell.Current.DisplayAlert("Fehler", "Bitte geben Sie Ihren Nachnamen ein!", "OK");
                    txtLastName.Focus();
                    return;
                }
                
                if (string.IsNullOrWhiteSpace(phone))
                {
                    await Shell.Current.DisplayAlert("Fehler", "Bitte geben Sie Ihre Telefonnummer ein!", "OK");
                    txtPhone.Focus();
                    return;
                }

                CurrentState.Cart.PostalCode = postalCode;
                
                // City is taken from the first delivery area with this postal code. If none
                // matches, the cart keeps its previous city.
                var area = DependencyService.Get<IDataService>().GetDeliveryAreas(x => x.PostalCode == postalCode).FirstOrDefault();
                if (area != null)
                {
                    CurrentState.Cart.City = area.City;
                    CurrentState.Cart.Region = area.City;
                }

                CurrentState.Cart.Street = street;
                CurrentState.Cart.StreetNumber = streetNumber;
                CurrentState.Cart.Stairs = stairs;
                CurrentState.Cart.Floor = floor;
                CurrentState.Cart.Door = door;
                CurrentState.Cart.CompanyName = companyName;
                CurrentState.Cart.AddressNote = addressNote;
                CurrentState.Cart.FirstName = firstName;
                CurrentState.Cart.LastName = lastName;
                CurrentState.Cart.Phone = phone;
                CurrentState.Cart.Email = email;

                CurrentState.Cart.SaveAddressDataToCache();
                
                // PopAsync uses the normal navigation stack, not the modal one.
                await Shell.Current.Navigation.PopAsync(true);
            }
            catch { }
        }

        public string ToTitleCase(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                // Lowercasing first is needed because TextInfo.ToTitleCase leaves all-uppercase
                // words unchanged. For example, "MAIN STREET" becomes "main street" and then "Main
                // Street". The result depends on the device's current culture.
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
            }
            return "";
        }

        private void pickerPostalCodes_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var selectedPostalCode = pickerPostalCodes.SelectedItem?.ToString();
                if (!string.IsNullOrWhiteSpace(selectedPostalCode))
                {
                    // The address is cleared only when the code actually changes. Names, phone,
                    // email, company and note are kept. A null or blank selection is ignored.
                    if (CurrentState.Cart.PostalCode != selectedPostalCode)
                    {
                        CurrentState.Cart.PostalCode = selectedPostalCode;
                        CurrentState.Cart.Street = "";
                        CurrentState.Cart.StreetNumber = "";
                        CurrentState.Cart.Stairs = "";
                        CurrentState.Cart.Floor = "";
                        CurrentState.Cart.Door = "";
                        CurrentState.Cart.SaveAddressDataToCache();
                    }
                }
            }
            catch { }
        }
    }
}
