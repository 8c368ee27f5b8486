/*
 * Keeps the one loading-indicator page passed to InitLoadingPage and shows or hides it as a modal
 * through ModalPage. Until a page has been set, Show and Hide do nothing.
 */
using BelvoLix.Services;
using Xamarin.Forms;

namespace BelvoLix.Droid.Services
{
    public class LoadingPageService : ILodingPageService
    {
        private ContentPage page;

        public void InitLoadingPage(ContentPage loadingIndicatorPage)
        {
            page = loadingIndicatorPage;
        }

        public void ShowLoadingPage()
        {
            ModalPage.Show(page);
        }

        public void HideLoadingPage()
        {
            ModalPage.Hide(page);
        }
    }
}
