/*
 * Drives the home screen. It picks a home template from the app data and exposes the merchant's
 * address, open state and opening hours, along with the CMS banner and info lists. It also offers
 * commands to open the more page or jump to the order tab. Refresh runs in the constructor and
 * again from OnAppearing, re-reading the merchant values each time the page shows. The CMS-backed
 * lists are computed on every read and fall back to empty lists.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoLix.CustomViews;
using BelvoLix.Infrastructure;
using BelvoLix.MaterialDesign;
using BelvoLix.Services;
using BelvoLix.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        public HomeViewModel()
        {
            // Only the exact value Clean selects the clean template and hides the title bar; a
            // null AppDataFactory.Current falls back to the gallery template.
            var isClean = AppDataFactory.Current?.homeTemplate == "Clean";
            ShowTitleBar = !isClean;
            HomeTemplateView = isClean ? (View)new HomeCleanTemplateValdavel() : new HomeGalleryTemplate();
            OpenMoreCommand = new Command(async () => await Shell.Current.Navigation.PushAsync(new MenuPage()));
            OpenMenuCommand = new Command<object>(OnOpenMenuCommand);
            Refresh();
        }

        public bool ShowTitleBar { get; }
        public View HomeTemplateView { get; }
        public Command OpenMoreCommand { get; }
        public Command<object> OpenMenuCommand { get; }

        private string _address;
        public string Address { get => _address; set => SetProperty(ref _address, value); }

        private bool _isOpen;
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                // The derived status names are raised even when SetProperty found no change.
                SetProperty(ref _isOpen, value);
                foreach (var name in new[] { nameof(StatusBackgroundGradientStartColor), nameof(StatusBackgroundGradientEndColor), nameof(StatusIcon), nameof(CurrentStatusText) })
                    OnPropertyChanged(name);
            }
        }

        public Color StatusBackgroundGradientStartColor => Color.FromHex(IsOpen ? "#21A45C" : "#C82A2D");
        public Color StatusBackgroundGradientEndColor => Color.FromHex(IsOpen ? "#26DA77" : "#F64D50");
        public Color StatusTextColor => Color.White;
        public string StatusIcon => IsOpen ? Icons.Schedule : Icons.Block;
        public string CurrentStatusText => IsOpen ? "Jetzt geöffnet" : "Derzeit geschlossen";

        private string _openingTimesFormatted;
        public string OpeningTimesFormatted { get => _openingTimesFormatted; set => SetProperty(ref _openingTimesFormatted, value); }

        private ConfigurationCms Cms => AppDataFactory.Current?.configuration?.cms;
        public List<ConfigurationCmsItem> Banners => Cms?.BackgroundSlides?.Items ?? new List<ConfigurationCmsItem>();
        public string SpecialItemsTitle => Cms?.SpecialInformationSettings?.Title;
        public List<ConfigurationCmsItem> SpecialItems => Cms?.SpecialInformationSettings?.Items ?? new List<ConfigurationCmsItem>();
        public bool HasSpecialItemsVisible => SpecialItems.Any();
        public string ExtraItemsTitle => Cms?.MiddleSettings?.Title;
        public List<ConfigurationCmsItem> ExtraItems => Cms?.MiddleSettings?.Items ?? new List<ConfigurationCmsItem>();
        public bool HasExtraItemsVisible => ExtraItems.Any();

        /// <summary>
        /// True until the Datenschutz preference key exists; the property has no setter, so Refresh
        /// raises it by hand.
        /// </summary>
        public bool IsPrivacyVisible => !Preferences.ContainsKey("Datenschutz");

        public void OnAppearing()
        {
            Refresh();
        }

        public void Refresh()
        {
            var service = DependencyService.Get<IDataService>();
            Title = GlobalSettings.MERCHANT_NAME;
            // Trimming spaces and commas tidies empty parts: with an empty second line the result
            // is just the first line, and with both lines empty it is an empty string.
            Address = $"{CurrentState.Cart.MerchantAddressLine1}, {CurrentState.Cart.MerchantAddressLine2}".Trim(' ', ',');
            IsOpen = service.IsMerchantOpen();
            // Wraps the service's hours text in parentheses with a leading space.
            OpeningTimesFormatted = $" ({service.GetTodaysOpeningHours()})";
            OnPropertyChanged(nameof(IsPrivacyVisible));
        }

        // switches the shell to the tab holding the order page
        private void OnOpenMenuCommand(object item)
        {
            // The item argument is ignored; if no section of the current shell item holds an
            // OrderView, the tab stays as it is.
            var section = Shell.Current?.CurrentItem?.Items.FirstOrDefault(s => s.Items.Any(c => c.Content is OrderView));
            if (section != null)
                Shell.Current.CurrentItem.CurrentItem = section;
        }
    }
}
