/*
 * Backs the menu page with navigation commands. The reservation page goes onto the navigation
 * stack, while the contact page and the three web pages open modally, and BackCommand pops the
 * current page.
 */
using BelvoLix.Infrastructure;
using BelvoLix.Views;
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class MenuPageViewModel : BaseViewModel
    {
        public MenuPageViewModel()
        {
            // The theme name is read once here, so the web page URLs keep the theme that was
            // active when this view model was built.
            var theme = Application.Current.RequestedTheme.ToString();
            BackCommand = new Command(async () => await Shell.Current.Navigation.PopAsync());
            OpenReservationPageCommand = new Command(async () => await Shell.Current.Navigation.PushAsync(new ReservationPage()));
            OpenContactPageCommand = new Command(async () => await Shell.Current.Navigation.PushModalAsync(new ContactPage()));
            OpenImpressumCommand = new Command(async () => await Shell.Current.Navigation.PushModalAsync(new WebViewModalPage("Impressum", GlobalSettings.MERCHANT_NAME, $"https://reseller.shop.example/impressum/YOUR_STORE_ID?theme={theme}")));
            OpenAgbCommand = new Command(async () => await Shell.Current.Navigation.PushModalAsync(new WebViewModalPage("Datenschutz", "Unsere Datenschutzbestimmungen und AGB", $"https://reseller.shop.example/agb/YOUR_STORE_ID?theme={theme}")));
            // Unlike the other two web pages, this URL carries no theme parameter.
            OpenDeveloperPageCommand = new Command(async () => await Shell.Current.Navigation.PushModalAsync(new WebViewModalPage("SyleVik", "Online-Bestellsysteme für die Gastronomie", "https://reseller.shop.example/")));
        }

        public string Logo => AppDataFactory.Current?.logo;
        /// <summary>
        /// Always an empty string.
        /// </summary>
        public string DeveloperLogo => "";
        /// <summary>
        /// False when no app data is loaded.
        /// </summary>
        public bool IsReservationEnabled => AppDataFactory.Current?.isReservationEnabled ?? false;

        public Command BackCommand { get; }
        public Command OpenReservationPageCommand { get; }
        public Command OpenContactPageCommand { get; }
        public Command OpenImpressumCommand { get; }
        public Command OpenAgbCommand { get; }
        public Command OpenDeveloperPageCommand { get; }
    }
}
