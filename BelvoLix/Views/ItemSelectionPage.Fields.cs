/*
 * Declares two private fields: pagesPerLoad, set to 30, and filterFlag, set to an empty string.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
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
