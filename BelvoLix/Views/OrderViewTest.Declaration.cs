using BelvoLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderViewTest : ContentPage
    {
    }
}
