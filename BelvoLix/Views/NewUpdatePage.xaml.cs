/*
 * Shows the update page, giving each new instance its own fresh NewUpdateViewModel.
 */
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class NewUpdatePage : ContentPage
    {
        public NewUpdatePage()
        {
            InitializeComponent();
            BindingContext = new NewUpdateViewModel();
        }
    }
}
