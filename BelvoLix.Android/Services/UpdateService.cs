/*
 * Shows a newly built update page as a modal and hides the last one it showed, both through
 * ModalPage.
 */
using BelvoLix.Services;
using BelvoLix.Views;
using Xamarin.Forms;

namespace BelvoLix.Droid.Services
{
    public class UpdateService : IUpdateService
    {
        private Page page;

        public void ShowUpdatePage()
        {
            // Each call builds a new page and overwrites the reference that Hide later pops.
            ModalPage.Show(page = new NewUpdatePage());
        }

        public void HideUpdatePage()
        {
            ModalPage.Hide(page);
        }
    }
}
