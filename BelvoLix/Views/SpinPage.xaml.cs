using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class SpinPage : ContentPage
    {
        public SpinPage(string url)
        {
            InitializeComponent();
            webView.Source = url;
        }
    }
}
