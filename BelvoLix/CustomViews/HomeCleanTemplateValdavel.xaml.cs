/*
 * A Xamarin.Forms content view whose code adds no behavior beyond loading its compiled layout.
 */
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace BelvoLix.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeCleanTemplateValdavel : Xamarin.Forms.ContentView
    {
        public HomeCleanTemplateValdavel()
        {
            // Creates the view's child elements, so it must run before any code touches them.
            InitializeComponent();
        }
    }
}
