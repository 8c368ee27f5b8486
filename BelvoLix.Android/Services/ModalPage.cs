/*
 * Pushes and pops a page on the current main page's modal stack without animation. Nothing happens
 * when the application, its navigation or the page is missing.
 */
using System.Linq;
using Xamarin.Forms;

namespace BelvoLix.Droid.Services
{
    static class ModalPage
    {
        public static void Show(Page page)
        {
            var navigation = Application.Current?.MainPage?.Navigation;
            // A page that is already anywhere on the modal stack is not pushed a second time.
            if (page != null && navigation != null && !navigation.ModalStack.Contains(page))
                navigation.PushModalAsync(page, false);
        }

        public static void Hide(Page page)
        {
            var navigation = Application.Current?.MainPage?.Navigation;
            // Pops only when the given page is the topmost modal, so a different modal lying above
            // it is never removed.
            if (page != null && navigation != null && navigation.ModalStack.LastOrDefault() == page)
                navigation.PopModalAsync(false);
        }
    }
}
