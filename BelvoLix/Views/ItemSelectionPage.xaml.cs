/*
 * Shows the item selection modal for a ShoppingCartItem. The item is both the Item property and
 * the binding context, so the templates and the ChoiceItemCommand lookup resolve against it.
 * Construction sets iOS sheet presentation. On Android the shell is recolored at construction, on
 * appearing and on disappearing.
 */
using Xamarin.Forms;
using BelvoLix.Infrastructure;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.NetworkInformation;
using Xamarin.CommunityToolkit.Extensions;

namespace BelvoLix.Views
{
    public partial class ItemSelectionPage : ContentPage
    {
        private ShoppingCartItem _item;
        public ShoppingCartItem Item
        {
            get => _item;
            set
            {
                _item = value;
                // Raises the change notice on every assignment, even with the same value. It
                // doesn't update BindingContext, which only the constructor sets.
                OnPropertyChanged("Item");
            }
        }
        public ItemSelectionPage()
        {
            // Turns off named-font-size accessibility scaling for the whole application, not just
            // this page.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            InitializeComponent();
            // Tablets get PageSheet and phones FormSheet. Exceptions from the iOS calls are
            // swallowed.
            try
            {
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetModalPresentationStyle(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), Device.Idiom == TargetIdiom.Tablet ? Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle.PageSheet : Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle.FormSheet);
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetPreferredStatusBarUpdateAnimation(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIStatusBarAnimation.Slide);
            }
            catch { }
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }
        }
        /// <summary>
        /// Chaining to this() runs layout and platform setup before the item is assigned.
        /// </summary>
        public ItemSelectionPage(ShoppingCartItem item) : this()
        {
            Item = item;
            BindingContext = Item;
        }
        protected override void OnAppearing()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Re-applies the theme-matched primary color each time the page appears, so the
                // shell follows the current theme.
                AppShell.SetThemeExtras("");
            }
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Applies the same primary color again when the page leaves, so the shell keeps
                // the theme-matched color.
                AppShell.SetThemeExtras("");
            }
            base.OnDisappearing();
        }
    }
}
