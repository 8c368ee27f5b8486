using BelvoLix.Services;
using BelvoLix.Views;
using Xamarin.Forms;

namespace BelvoLix.Droid.Services
{
    public class SpinService : ISpinService
    {
        private ContentPage page;

        public void InitSpinPage(ContentPage spinPage)
        {
            page = spinPage;
        }

        public void ShowSpinPage(string url)
        {
            ModalPage.Show(page ?? (page = new SpinPage(url)));
        }

        public void HideSpinPage()
        {
            ModalPage.Hide(page);
        }
    }
}
