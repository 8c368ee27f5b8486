using BelvoLix.Api.Partners;
using BelvoLix.Models;
using BelvoLix.ViewModels.Partners;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using BelvoLix.Utils;
using BelvoLix.Api.Products;
using BelvoLix.Api.Products.DTOs;
using static System.Net.Mime.MediaTypeNames;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemSelectionPage : ContentPage, INotifyPropertyChanged
    {
        int pagesPerLoad = 30;
        string filterFlag = "";
    }
}
