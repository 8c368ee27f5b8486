/*
 * A second Shell subclass whose constructor only calls InitializeComponent.
 */
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class AppShellLoading : Shell
    {
        public AppShellLoading()
        {
            InitializeComponent();
        }
    }
}
