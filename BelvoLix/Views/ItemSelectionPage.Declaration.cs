using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using System.ComponentModel;
using Xamarin.Essentials;

namespace BelvoLix.Views
{
    public partial class ItemSelectionPage : ContentPage, INotifyPropertyChanged
    {
    }
}
