using BelvoLix.Infrastructure;
using BelvoLix.ViewModels;
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class StreetSelectorPage : ContentPage
    {
        private readonly StreetSelectorViewModel viewModel;

        public StreetSelectorPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new StreetSelectorViewModel { PostalCode = CurrentState.Cart.PostalCode };
        }

        private void txtStreet_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.Street = e.NewTextValue;
            viewModel.RefreshFilter();
        }
    }
}
