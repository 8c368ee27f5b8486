/*
 * Code-behind for a page whose constructor only builds the layout from its markup.
 */
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            InitializeComponent();
        }
    }
}
