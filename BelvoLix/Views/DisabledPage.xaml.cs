/*
 * Code-behind for a page that shows the merchant name and the configured company phone, after
 * turning off iOS accessibility scaling of named font sizes.
 */
using BelvoLix.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisabledPage : ContentPage
    {
        public DisabledPage()
        {
            // This setting applies to the whole application, not just this page.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);

            InitializeComponent();
            txtTitle.Text = GlobalSettings.MERCHANT_NAME;
            // If the configuration or company is missing, the text is set to null and the label
            // stays empty.
            txtPhone.Text = AppDataFactory.Current?.configuration?.company?.phone;
        }

    }
}
