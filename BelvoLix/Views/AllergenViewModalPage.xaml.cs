/*
 * Sets up the allergen modal: it builds the layout, binds it to an AllergenViewModel, and makes
 * the close button's touch command pop the modal. It then sets the iOS sheet style and recolors
 * the Android shell.
 */
using BelvoLix.Infrastructure;
using BelvoLix.ViewModels;
using BelvoLix.Views;
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllergenViewModalPage : ContentPage
    {
        /// <summary>
        /// Kept as a field as well as being the BindingContext, so code holding the page can reach
        /// the view model directly.
        /// </summary>
        public AllergenViewModel viewModel;

        public AllergenViewModalPage()
        {
            // Disable iOS accessibility scaling for named font sizes
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
            // Assigned after InitializeComponent. The Title, SubTitle, Items and Infos bindings
            // made there then resolve against this view model.
            BindingContext = viewModel = new AllergenViewModel(null); ;
            // Must follow InitializeComponent, because btnClose is only created there and is null
            // before it.
            TouchEffect.SetCommand(btnClose, new Command(OnCloseCommand));
            // iOS modal presentation configuration
            try
            {
                // Tablets get PageSheet and phones FormSheet. Any exception from these iOS calls
                // is swallowed, so construction still finishes.
                On<iOS>().SetModalPresentationStyle(Device.Idiom == TargetIdiom.Tablet ? UIModalPresentationStyle.PageSheet : UIModalPresentationStyle.FormSheet);
                On<iOS>().SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.Slide);
            }
            catch { }
            // Android - apply theme extras
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // An empty key makes SetThemeExtras use PrimaryColor with the current theme
                // suffix.
                AppShell.SetThemeExtras("");
            }

        }
        
        /// <summary>
        /// Unlike the parameterless constructor, this one leaves accessibility scaling unchanged
        /// and always uses FormSheet, whatever the idiom.
        /// </summary>
        public AllergenViewModalPage(MenuCategory category)
        {
            InitializeComponent();
            BindingContext = viewModel = new AllergenViewModel(category);
            TouchEffect.SetCommand(btnClose, new Command(OnCloseCommand));
            // iOS modal presentation configuration
            try
            {
                On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);
                On<iOS>().SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.Slide);
            }
            catch { }
            // Android - apply theme extras
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }

        }

        /// <summary>
        /// Pops whichever modal page is on top of the current Shell's modal stack, with animation.
        /// </summary>
        public async void OnCloseCommand()
        {
            // Close by popping off the modal
            await Shell.Current.Navigation.PopModalAsync(true);
        }
    }

}
