using BelvoLix.Services;
using BelvoLix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BelvoLix.Droid.Services
{
    // Shown as a dialog over the activity (no Forms navigation), so the order page stays in view and sees the win.
    public class SpinService : ISpinService
    {
        private ContentPage page;

        public void InitSpinPage(ContentPage spinPage)
        {
            page = spinPage;
        }

        public void ShowSpinPage(string url)
        {
            FormsAppCompatActivity.Dialog = page ?? (page = new SpinPage(url));
        }

        public void HideSpinPage()
        {
            if (FormsAppCompatActivity.Dialog == page)
                FormsAppCompatActivity.Dialog = null;
        }
    }
}
