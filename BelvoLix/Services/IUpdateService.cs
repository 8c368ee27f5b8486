/*
 * Declares two calls that show or hide an update page.
 */
namespace BelvoLix.Services
{
    public interface IUpdateService
    {
        void ShowUpdatePage();
        void HideUpdatePage();
    }
}
