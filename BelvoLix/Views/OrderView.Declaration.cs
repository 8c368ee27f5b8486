using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelvoLix.ViewModels;
using BelvoLix.Services;
using FFImageLoading.Forms;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class OrderView : ContentPage
    {
    }
}
