using BelvoLix.Infrastructure;
using BelvoLix.ViewModels;
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class PersonDataEditorPage : ContentPage
    {
        public PersonDataEditorPage()
        {
            InitializeComponent();
            BindingContext = new PersonDataEditorViewModel(new Command(SaveData));
        }

        // the person checks of AddressEditorPage.SaveData, without the address
        public async void SaveData()
        {
            var cart = CurrentState.Cart;
            foreach (var (text, entry, message) in new[] { (cart.FirstName, txtFirstName, "Bitte geben Sie Ihren Vornamen ein!"), (cart.LastName, txtLastName, "Bitte geben Sie Ihren Nachnamen ein!"), (cart.Phone, txtPhone, "Bitte geben Sie Ihre Telefonnummer ein!") })
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    await Shell.Current.DisplayAlert("Fehler", message, "OK");
                    entry.Focus();
                    return;
                }
            }
            cart.SaveAddressDataToCache();
            await Shell.Current.Navigation.PopAsync(true);
        }
    }
}
