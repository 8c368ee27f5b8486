/*
 * Registers a spin page, shows it for a given URL, or hides it.
 */
using Xamarin.Forms;

namespace BelvoLix.Services
{
    public interface ISpinService
    {
        void InitSpinPage(ContentPage spinPage);
        void ShowSpinPage(string url);
        void HideSpinPage();
    }
}
