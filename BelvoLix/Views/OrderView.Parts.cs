/*
 * Supplies OrderView's data templates for items and categories. It also provides a scroll handler
 * that raises ScrolledEvent once scrolling has paused, and the cart button, which opens the order
 * completion page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class OrderView
    {
        public DataTemplate CategoryTemplate => new DataTemplate(LoadCategoryTemplate);

        public DataTemplate MenuItemTemplate => new DataTemplate(CreateItemView);

        internal static object CreateItemView()
        {
            return new ItemTemplate().LoadDataTemplate();
        }

        /// <summary>
        /// Every scroll tick stores the offset in the shared eventScrollPosition and then waits 250
        /// ms. After the wait, it raises ScrolledEvent if the offset still equals the value stored
        /// by the latest tick and the page is in view.
        /// </summary>
        async void OnScrolled()
        {
            try
            {
                eventScrollPosition = scrollView.ScrollY;
                await Task.Delay(250);
                lastScrollPosition = scrollView.ScrollY;
                if (isInView && lastScrollPosition == eventScrollPosition)
                {
                    ScrolledEvent(scrollView, null);
                }
            }
            catch { }
        }

        private async void CartButton_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new OrderCompletorPage());
        }

        private sealed partial class ItemTemplate
        {
            internal OrderView root;
            internal object[] parentValues;
        }
    }
}
