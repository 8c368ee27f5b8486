/*
 * Code-behind for a content view whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelvoLix.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerticalImagedItemsView : ContentView
    {
        public VerticalImagedItemsView()
        {
            // Builds the child controls declared in the XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
