/*
 * Lets callers register a loading page, then show or hide it.
 */
using Xamarin.Forms;

namespace BelvoLix.Services
{
    public interface ILodingPageService
    {
        void InitLoadingPage(ContentPage loadingIndicatorPage);
        void ShowLoadingPage();
        void HideLoadingPage();
    }
}
