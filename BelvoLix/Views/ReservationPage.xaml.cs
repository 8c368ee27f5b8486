using BelvoLix.ViewModels;
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class ReservationPage : ContentPage
    {
        public ReservationPage()
        {
            InitializeComponent();
            BindingContext = new ReservationViewModel();
        }
    }
}
